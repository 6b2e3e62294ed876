/*
 * Drives the MatchItUp activity through an automated run. Each state method calls the matching
 * base state, then acts on the interaction number it was entered with: it clicks balloons, checks
 * the pressed answer and finally posts a pass or fail. The constructor seeds _automation.Flow with
 * a key per state, most states report interaction 0 through VerifyFlow, and EndState folds
 * VerifyFlowAtEnd's result into _passed before posting. _automation.State serves as a shared
 * counter: HearDefinition resets it, ShowExample's MixAndMatch branch uses it to alternate wrong
 * and right clicks, and EndState resets it again to step through posting. ShowExample interaction
 * 6 must run before 7, because 6 chooses the balloon indices that 7 clicks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanvania.Automation;
using SelvoVel.MatchItUp;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Static;
using SelvoVel;
using ValneRex.Sprites;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.UI;

namespace SelvoVel.Test_MatchItUp
{
    [AutomationModeAttribute(TestModes.MixAndMatch, true)]
    [AutomationModeAttribute(TestModes.Correct, true)]
    [AutomationModeAttribute(TestModes.Incorrect, true)]
    [AutomationActivityTest]
    public class Test_MatchItUp : SelvoVel.MatchItUp.MatchItUp
    {
        /// <summary>
        /// MatchItUp's state numbers, by the names this test gives them; RewardScreen is the
        /// framework's reward screen state.
        /// </summary>
        private static class ActivityState
        {
            /// <summary>
            /// Each constant copies a state number from the base activity, so the [State]
            /// attributes below name the same state numbers the base class uses.
            /// </summary>
            public const int Intro = IntroStateNum;
            public const int HearDefinition = HearDefinitionStateNum;
            public const int Instruction = GameInstructionStateNum;
            public const int ShowExample = ShowExampleStateNum;
            public const int WordPicked = WordPickedStateNum;
            public const int DoubleWrong = DoubleWrongReviewStateNum;
            public const int End = EndStateNum;
            public const int RewardScreen = -9999;
        }


        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        private readonly IDateTime _dateTime;

        /// <summary>
        /// Indices into test_balloons, chosen at ShowExample interaction 6 and clicked at
        /// interaction 7. When the expected word is on balloon 0 the wrong pick is 1, otherwise it
        /// is 0. If none of the first three balloons matches, both keep the values from the
        /// previous example.
        /// </summary>
        private int correctBalloon = 0;
        private int incorrectBalloon = 0;

        /// <summary>
        /// Latch for EndState. Once the four posting steps have run it is set, and later calls in
        /// that interaction hand control back through AutomationLetsGo instead.
        /// </summary>
        private bool posted = false;
        /// <summary>
        /// Gates the extra end-of-run log line in EndState.
        /// </summary>
        private bool _debug = false;
        /// <summary>
        /// Start of the current pause between presses and releases in ClickOnBalloon.
        /// HearDefinition interaction 0 resets it, so the first balloon press waits at least one
        /// second after that interaction.
        /// </summary>
        private DateTime _started = System.DateTime.Now;
        /// <summary>
        /// Interaction number read before each base state call, so the switch acts on the value the
        /// state was entered with even if the base call changes StateManager.Interaction.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// How many balloons ClickOnBalloon has pressed so far; it also indexes the next balloon,
        /// and pressing stops once it reaches test_balloons.Count.
        /// </summary>
        private int switchCount = 0;
        /// <summary>
        /// Counts each deliberate wrong press in ShowExample, whichever mode chose it.
        /// </summary>
        private int incorrectChoiceCount = 0;

        /// <summary>
        /// Set at Intro interaction 0 from _automation.Script. WordPicked runs its script-based
        /// answer check only when this is not null.
        /// </summary>
        private Dictionary<string, object> listScriptString = null;

        /// <summary>
        /// Number of examples started, incremented at ShowExample interaction 6, so the first
        /// example is question 1 and its text form "1" is the key passed to GetAnswer.
        /// </summary>
        private int _questionNum = 0;

        /// <summary>
        /// This field is static, so every instance of this class in the process shares it. The
        /// constructor resets it, so each run starts from a passing result.
        /// </summary>
        private static bool _passed = true;

        public Test_MatchItUp(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime) : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _dateTime = dateTime;
            _started = _dateTime.Now;
            _passed = true;
            // Registers this instance with the automation before the flow keys are added. Each key
            // below is the state number followed by ".0", the same state and interaction pair
            // VerifyFlow is given at interaction 0, and every key starts as false.
            _automation.SetupAutomation(this, true);

            // add these to the flow
            _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Intro), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.HearDefinition), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.Instruction), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.ShowExample), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.WordPicked), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.End), false);
            
            // wrong answers lead to the double-wrong state
            if(_automation.TestMode == TestModes.Incorrect || _automation.TestMode == TestModes.MixAndMatch)
            {
                // Only modes that press wrong balloons from the start expect the double-wrong
                // state; Script mode adds this key later, at its first wrong answer.
                _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.DoubleWrong), false);
            }
        }

        //Initial Instructions
        [State(ActivityState.Intro)]
        public new void IntroState()
        {
            // When the automation reports that the run should end, the activity's LetsGo runs
            // instead of any automation step.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        // Base errors are caught here and logged as activity errors, so the
                        // automation step below still runs. Errors in that step reach the outer
                        // catch and are logged as automation errors.
                        base.IntroState();
                    }
                    catch (Exception ex) {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            // Reports reaching this state at interaction 0 to the flow check.
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            
                            // The script is kept only when the test type lacks the Sequence flag.
                            // The mask test fails whenever that bit is set, whatever other flags
                            // accompany it.
                            if(_automation.Script != null && ((_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence)) {
                                _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL");
                                listScriptString = _automation.Script;
                            }
                            else {
                                _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL");
                            }
                           
                            break;
                    }

                }
                catch (Exception ex) {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(ActivityState.HearDefinition)]
        public new void HearDefinitionState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.HearDefinitionState();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Resets the shared counter that ShowExample's MixAndMatch branch
                            // reads, so the first example there starts with a wrong press.
                            _automation.State = 0;
                            // Starts the one-second wait that ClickOnBalloon checks before its
                            // first press.
                            _started = _dateTime.Now;
                            break;

                        case 5:
                            // Runs on every call at interaction 5, and each call does at most one
                            // press or one release.
                            ClickOnBalloon();
                            break;
                    }

                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(ActivityState.Instruction)]
        public  void GVameInstructionState()
        {
            // Hands the base state to EmptyAutomationState with the current state and interaction;
            // this class adds no steps of its own here.
            _automation.EmptyAutomationState(base.GVameInstructionState, StateManager.State, StateManager.Interaction);
        }

        [State(ActivityState.ShowExample)]
        public new void ShowExampleState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else {

                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.ShowExampleState();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case 6:
                            //Determine which balloon is the correct one
                            if (test_balloons[0].Word.GetText() == test_data.Words[test_CurrentExample.WordIndex].Word)
                            {
                                _logger.Info("***** Balloon word is " + test_balloons[0].Word.GetText());
                                correctBalloon = 0;
                                incorrectBalloon = 1;
                            }
                            else if (test_balloons[1].Word.GetText() == test_data.Words[test_CurrentExample.WordIndex].Word)
                            {
                                _logger.Info("***** Balloon word is " + test_balloons[1].Word.GetText());
                                correctBalloon = 1;
                                incorrectBalloon = 0;
                            }
                            else if (test_balloons[2].Word.GetText() == test_data.Words[test_CurrentExample.WordIndex].Word)
                            {
                                _logger.Info("***** Balloon word is " + test_balloons[2].Word.GetText());
                                correctBalloon = 2;
                                incorrectBalloon = 0;
                            }
                            _logger.Info("@@@@@@@@@ DEBUG @@@@@@@@@ - Correct Balloon is (" + correctBalloon + "), " +
                                "Incorrect Balloon is (" + incorrectBalloon + ").");

                            _logger.Info("@@@@@@@@@ DEBUG @@@@@@@@@ - Correct Balloon is From Data - (" + test_data.Words[test_CurrentExample.WordIndex].Word +
                                "), Correct Balloon Word - (" + test_balloons[correctBalloon].Word.GetText() +
                                "), Incorrect Balloon is (" + test_balloons[incorrectBalloon].Word.GetText() + ").");

                            // Advances the question number once per example, before interaction 7
                            // uses it as the GetAnswer key.
                            _questionNum++;
                            break;

                        case 7:
                            //Press balloon
                            if (_automation.Controller.IsProcessingClick)
                            {
                                //Don't press object again until label is read
                                _logger.Info("***** Releasing mouse button *****");
                                _automation.Controller.ReleaseMouseButton(0);
                            }
                            else {

                                //Correct Answer
                                if (_automation.TestMode == TestModes.Correct)
                                {
                                    //Find correctly matched pair
                                    _logger.Info("***** Selecting Correct Balloon *****");
                                    _automation.Controller.ClickOnSprite(test_balloons[correctBalloon].BalloonSprite);
                                }

                                //Wrong answer
                                if (_automation.TestMode == TestModes.Incorrect)
                                {
                                    incorrectChoiceCount++;
                                    _logger.Info("***** Selecting InCorrect Balloon ***** - incorrectBalloon - (" + incorrectBalloon + "), Name = (" +
                                        test_balloons[incorrectBalloon].Word.GetText() + ")");
                                    _automation.Controller.ClickOnSprite(test_balloons[incorrectBalloon].BalloonSprite);
                                }

                                // MixAndMatch trace: HearDefinition left the counter at 0, so the
                                // first press is wrong and sets it to 1. Later presses are correct
                                // until test_exampleIndex equals test_examples.Count, which sets
                                // it to 2 and forces one more wrong press before returning to 1.
                                if (_automation.TestMode == TestModes.MixAndMatch)
                                {
                                    if (test_exampleIndex == test_examples.Count)
                                    {
                                        _automation.State = 2;
                                    }
                                    if (_automation.State == 0 || _automation.State == 2)
                                    {
                                        _logger.Info("********** Select incorrect balloon for onewrong**********");
                                        incorrectChoiceCount++;
                                        _automation.Controller.ClickOnSprite(test_balloons[incorrectBalloon].BalloonSprite);
                                        _automation.State = 1;
                                    }
                                    else
                                    {
                                        _logger.Info("********** Select correct balloon for onewrong**********");
                                        _automation.Controller.ClickOnSprite(test_balloons[correctBalloon].BalloonSprite);
                                    }
                                }

                                if (_automation.TestMode == TestModes.Script)
                                {
                                    // In Script mode, the recorded answer for this question,
                                    // looked up by the question number's text, decides between the
                                    // correct and the wrong balloon.
                                    if (_automation.GetAnswer(_questionNum.ToString()))
                                    {
                                        _logger.Info("***** Selecting Correct Balloon *****");
                                        _automation.Controller.ClickOnSprite(test_balloons[correctBalloon].BalloonSprite);
                                    }
                                    else
                                    {
                                        //Wrong answer
                                        incorrectChoiceCount++;
                                        _logger.Info("***** Selecting InCorrect Balloon ***** - incorrectBalloon - (" + incorrectBalloon + "), Name = (" +
                                            test_balloons[incorrectBalloon].Word.GetText() + ")");
                                        _automation.Controller.ClickOnSprite(test_balloons[incorrectBalloon].BalloonSprite);

                                        // The double-wrong key is added at the first wrong answer
                                        // only; the ContainsKey check keeps later wrong answers
                                        // from adding it again.
                                        if (!_automation.Flow.ContainsKey(string.Format("{0}.0", (int)ActivityState.DoubleWrong)))
                                        {
                                            _automation.Flow.Add(string.Format("{0}.0", (int)ActivityState.DoubleWrong), false);
                                        }
                                    }
                                }

                            }
                            break;

                        // Interactions 8 to 10 only release a press still in progress; 8 and 9
                        // fall through to 10.
                        case 8:
                        case 9:
                            //Unpress button here
                        case 10:
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _logger.Info("***** Releasing mouse button case 8 *****");
                                _automation.Controller.ReleaseMouseButton(0);
                            }
                            break;

                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(ActivityState.WordPicked)]
        public new void WordPickedState()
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
                        base.WordPickedState();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
#pragma warning disable CS0472
                            // These checks run only when a balloon has been pressed.
                            if (test_PressedBalloon != null)
                            {
                                // Compares the pressed balloon's text with the expected word. A
                                // match fails Incorrect mode, and it fails Script mode when the
                                // script wanted a wrong answer for this question. A mismatch fails
                                // Correct mode. MixAndMatch is not checked here.
                                _logger.Info("@@@@ DEBUG @@@@ test_PressedBalloon was NOT Null!");
                                //Check if a correct balloon was pressed

                                if (test_PressedBalloon.Word.GetText() == test_data.Words[test_CurrentExample.WordIndex].Word)
                                {
                                    //Show error if correct balloon was pressed in the wrong balloon test.
                                    if (_automation.TestMode == TestModes.Incorrect)
                                    {
                                        _logger.Error("**AUTOMATION TEST FAILED** - Expecting 'incorrect' - Pressed Balloon = (" + test_PressedBalloon.Word.GetText() + "), Data.Words = (" + test_data.Words[test_CurrentExample.WordIndex].Word + ")");
                                        // A failure only clears the static _passed; the run
                                        // continues, and the result is verified and posted at
                                        // EndState.
                                        _passed = false;
                                    }

                                    //Show error if less incorrect balloons were pressed
                                    if (listScriptString != null)
                                    {
                                        // Here the pressed balloon matched the expected word, so a
                                        // script answer of false for this question means a wrong
                                        // pick was wanted.
                                        if (!_automation.GetAnswer(_questionNum.ToString()))
                                        {
                                            _logger.Error("**AUTOMATION TEST FAILED** - Expecting 'incorrect' - Pressed Balloon = (" + test_PressedBalloon.Word.GetText() + "), Data.Words = (" + test_data.Words[test_CurrentExample.WordIndex].Word + ")");
                                            _passed = false;
                                                                        
                                        }
                                    }                                                  
                                }
                                else
                                {
                                    //Show error if incorrect balloon was pressed
                                    if (_automation.TestMode == TestModes.Correct)
                                    {
                                        _logger.Error("**AUTOMATION TEST FAILED** - Expecting 'correct' - Pressed Balloon = (" + test_PressedBalloon.Word.GetText() + "), Data.Words = (" + test_data.Words[test_CurrentExample.WordIndex].Word + ")");
                                        _passed = false;
                                    }
}
                            }
                            break;
                    }
#pragma warning restore CS0472
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(ActivityState.DoubleWrong)]
        public new void DoubleWrongState()
        {
            _automation.EmptyAutomationState(base.DoubleWrongState, StateManager.State, StateManager.Interaction);
        }

        [State(ActivityState.End)]
        public new void EndState()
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
                        base.EndState();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Resets the shared counter so that interaction 6 below starts its
                            // posting sequence at step 0.
                            _automation.State = 0;
                            break;

                        case 6:
                            // One step per call. Step 0 folds the flow check into _passed, 1 logs,
                            // 2 posts and 3 sets posted, so at least five calls in interaction 6
                            // are needed before AutomationLetsGo runs.
                            if (!posted)
                            {
                                switch (_automation.State)
                                {
                                    case 0:
                                        _passed = _automation.VerifyFlowAtEnd(_passed);
                                        _automation.State += 1;
                                        break;

                                    case 1:
                                        _logger.Info(string.Format("Final result: {0} TestMode: {1} Dataset: {2}, Ending Question Number = {3}"
                                            , _passed, _automation.TestMode.ToString(), DataSet, _questionNum));
                                        _automation.State += 1;
                                        break;

                                    case 2:
                                        //low level posting all results
                                        _automation.PostFinalResult(_passed);
                                        _automation.State += 1;
                                        break;

                                    case 3:
                                        posted = true;
                                        if(_debug) {
                                            _logger.Info("<>><><><><><><><><><> Ending Question Number " + _questionNum + " in Dataset " + DataSet + " <>><><><><><><><><><>");
                                        }

                                        break;
                                }
                            }
                            else
                            {
                                // Control passes back through AutomationLetsGo only after posting
                                // is complete.
                                _automation.AutomationLetsGo(this);
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        //Reward screen
        [State(ActivityState.RewardScreen)]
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
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        // At interaction 53 control passes back through AutomationLetsGo; other
                        // interactions only run the base state.
                        case 53:
                            _automation.AutomationLetsGo(this);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Presses each balloon in turn, one action per call, alternating press and release with
        /// more than one second between them. A press also waits for UserInput.IsEnabled; a release
        /// does not. Example with three balloons: press 0, release, press 1, release, press 2,
        /// release. After that switchCount is 3 and further calls only release a press still in
        /// progress.
        /// </summary>
        public void ClickOnBalloon()
        {
            if (!_automation.Controller.IsProcessingClick)
            {
                if (switchCount < test_balloons.Count)
                {
                    if ((_dateTime.Now - _started).TotalMilliseconds > 1000 && UserInput.IsEnabled)
                    {
                        _logger.Info("******* AUTOMATION ****** - Clicking Balloon definition for (" + switchCount + ").");

                        _automation.Controller.ClickOnSprite(test_balloons[switchCount].BalloonSprite);

                        switchCount++;
                        _started = _dateTime.Now;
                    }
                }
            }
            else
            {
                // The release waits one second after the press, and the next press waits one
                // second after this release, because both reset _started.
                if ((_dateTime.Now - _started).TotalMilliseconds > 1000)
                {
                    _logger.Info("******* AUTOMATION ****** - Release Mouse for Balloon Definition.");
                    _automation.Controller.ReleaseMouseButton(0);

                    _started = _dateTime.Now;
                }
            }
        }
    }
}
