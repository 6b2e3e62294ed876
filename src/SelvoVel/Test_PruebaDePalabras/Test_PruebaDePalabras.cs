/*
 * Drives the word-choice activity automatically by subclassing it: each state method first runs
 * the activity's own state logic, then acts on the current interaction number to check the
 * expected flow and to pick answers for the configured test mode. SetFlow runs in the constructor
 * and registers which interaction keys the run must reach. Main_State finds the correct and a
 * wrong answer box, chooses one per question from the test mode or an answer key, and ClickSprite
 * spreads the clicks over successive calls. Correct_State and Incorrect_State mark the run failed
 * when a selection contradicts the mode, and End_State posts the final result only once.
 */
using System;
using System.Collections.Generic;
using ValneRex.Attributes;
using ValneRex.Factory;
using System.Text.RegularExpressions;
using SelvoVel.PruebaDePalabras;


namespace SelvoVel.Test_PruebaDePalabras
{
    /// <summary>
    /// Each AutomationMode pairs a test mode with a language; the mode read from
    /// _automation.TestMode selects the answer strategy in Main_State and the expected flow keys in
    /// SetFlow.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.Passfml, Common.Language.spa)]
    [AutomationMode(TestModes.Failfml, Common.Language.spa)]
    [AutomationMode(TestModes.PassfrNoScript, Common.Language.eng)]
    [AutomationMode(TestModes.Failfr, Common.Language.eng)]
    [AutomationMode(TestModes.fmlScript, Common.Language.spa)]
    [AutomationMode(TestModes.frScript, Common.Language.eng)]
    public class Test_PruebaDePalabras : PruebaDePalabras.PruebaDePalabras
    {
        /// <summary>
        /// Key looked up in GetAnswerLocal when the answer key has no entry for the question
        /// number.
        /// </summary>
        private const string DEFAULT = "true";
        readonly Lanvania.Automation.IAutomation _automation;
        readonly Interface.Framework.ILogger _logger;
        /// <summary>
        /// Starts at -1 so no switch case matches before a state method copies
        /// StateManager.Interaction into it.
        /// </summary>
        int _currentInteraction = -1;
        /// <summary>
        /// Guards End_State so the final result is posted once; later Interaction5 calls hand
        /// control back through AutomationLetsGo instead.
        /// </summary>
        bool _posted = false;
        /// <summary>
        /// Starts true and is only ever set false, by Correct_State or Incorrect_State; End_State
        /// then passes it through VerifyFlowAtEnd to get the posted result.
        /// </summary>
        bool _passed = true;
        /// <summary>
        /// Positions in test_answerBoxes found in Main_State Interaction2; they keep their values
        /// until the next Interaction2 reassigns them.
        /// </summary>
        int correctWordIndex;
        int incorrectWordIndex;
        /// <summary>
        /// Set when a wrong box is clicked on purpose and cleared at Interaction6; Correct_State
        /// reads it in the fail modes.
        /// </summary>
        bool firstIncorrectSelection;
        /// <summary>
        /// Step counter for ClickSprite (0 to 4); it must be reset to 0 before a new click sequence
        /// can start.
        /// </summary>
        int switchClickSprite;
        /// <summary>
        /// Question number used as the answer-key lookup string, derived from test_start at
        /// Interaction6.
        /// </summary>
        int questionCount;
        /// <summary>
        /// Answer key read by GetAnswerLocal; filled from the automation script or, in the script
        /// modes, from a fixed key chosen by DataSet.
        /// </summary>
        Dictionary<string, object> listScriptString = null;
        Dictionary<string, object> answerKey;

        /// <summary>
        /// The automation object is set up before SetFlow runs, because SetFlow reads its TestMode
        /// and writes to its Flow.
        /// </summary>
        public Test_PruebaDePalabras(ActivityDependencies dependencies,
            IProgressDotsFactory progressDotsFactory,
            ISpanishRewardScreenFactory spanishRewardScreenFactory, Lanvania.Automation.IAutomation auto)
            : base(dependencies, progressDotsFactory, spanishRewardScreenFactory)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);
            _logger.Info(String.Format("             @@@@@@@@@@@@@@@  Language = ({0}), TestMode = ({1})  @@@@@@@@@@@@@@", Interface.Static.Student.L1, _automation.TestMode));
            SetFlow();
        }

        [State(1)]
        public void Intro_State()
        {
            // When the automation signals the end, the activity is advanced and none of the base
            // state logic or script steps run.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            // The inner try catches failures in the activity's own code and the outer one catches
            // failures in the script steps below; both log the error and mark the run failed, but
            // after an inner failure the switch still runs.
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.Intro_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                       StateManager.State, StateManager.Interaction, e.Message));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {
                    case Interactions.Interaction0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        if (UtilBar.IsShowing == true)
                        {
                            _logger.Info("**** DEBUG **** -- Disable the UtilBar!");
                            UtilBar.Disable();
                        }
                        // The script is used only when the FirstRun bit is not set in the TestType
                        // flags.
                        if (_automation.Script != null && (_automation.TestType & Lanvania.Automation.TestTypes.FirstRun) != Lanvania.Automation.TestTypes.FirstRun)
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL");
                            listScriptString = (Dictionary<string, object>)_automation.Script;
                        }
                        else
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL");
                        }
                        // In the script modes the fixed key replaces any script taken above. For
                        // DataSet N from 1 to 9, keys 0 to N-1 are true and N to 9 false. For
                        // example, DataSet 3 makes questions 0, 1 and 2 correct and 3 to 9
                        // incorrect. Other DataSet values leave listScriptString unchanged.
                        if (_automation.TestMode == TestModes.fmlScript || _automation.TestMode == TestModes.frScript)
                        {
                            if (DataSet == 1)
                            {
                                listScriptString = ParseAnswerKeyString("0=true\r\n1=false\r\n2=false\r\n3=false\r\n4=false\r\n5=false\r\n6=false\r\n7=false\r\n8=false\r\n9=false");
                            }
                            if (DataSet == 2)
                            {
                                listScriptString = ParseAnswerKeyString("0=true\r\n1=true\r\n2=false\r\n3=false\r\n4=false\r\n5=false\r\n6=false\r\n7=false\r\n8=false\r\n9=false");
                            }
                            if (DataSet == 3)
                            {
                                listScriptString = ParseAnswerKeyString("0=true\r\n1=true\r\n2=true\r\n3=false\r\n4=false\r\n5=false\r\n6=false\r\n7=false\r\n8=false\r\n9=false");
                            }
                            if (DataSet == 4)
                            {
                                listScriptString = ParseAnswerKeyString("0=true\r\n1=true\r\n2=true\r\n3=true\r\n4=false\r\n5=false\r\n6=false\r\n7=false\r\n8=false\r\n9=false");
                            }
                            if (DataSet == 5)
                            {
                                listScriptString = ParseAnswerKeyString("0=true\r\n1=true\r\n2=true\r\n3=true\r\n4=true\r\n5=false\r\n6=false\r\n7=false\r\n8=false\r\n9=false");
                            }
                            if (DataSet == 6)
                            {
                                listScriptString = ParseAnswerKeyString("0=true\r\n1=true\r\n2=true\r\n3=true\r\n4=true\r\n5=true\r\n6=false\r\n7=false\r\n8=false\r\n9=false");
                            }
                            if (DataSet == 7)
                            {
                                listScriptString = ParseAnswerKeyString("0=true\r\n1=true\r\n2=true\r\n3=true\r\n4=true\r\n5=true\r\n6=true\r\n7=false\r\n8=false\r\n9=false");
                            }
                            if (DataSet == 8)
                            {
                                listScriptString = ParseAnswerKeyString("0=true\r\n1=true\r\n2=true\r\n3=true\r\n4=true\r\n5=true\r\n6=true\r\n7=true\r\n8=false\r\n9=false");
                            }
                            if (DataSet == 9)
                            {
                                listScriptString = ParseAnswerKeyString("0=true\r\n1=true\r\n2=true\r\n3=true\r\n4=true\r\n5=true\r\n6=true\r\n7=true\r\n8=true\r\n9=false");
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        [State(2)]
        public void Main_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.Main_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                       StateManager.State, StateManager.Interaction, e.Message));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }

                switch (_currentInteraction)
                {
                    case Interactions.Interaction0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case Interactions.Interaction2:
                        // Boxes are matched to holders by screen location. If several boxes sit on
                        // distractor holders, the last one found wins, so incorrectWordIndex ends
                        // up as the highest such index.
                        for (int i = 0; i < test_answerBoxes.Count; i++)
                        {
                            if (test_answerBoxes[i].Location == test_targetGraphicHolder.Location)
                            {
                                correctWordIndex = i;
                            }
                            else if (test_answerBoxes[i].Location == test_dis1GraphicHolder.Location || test_answerBoxes[i].Location == test_dis2GraphicHolder.Location)
                            {
                                incorrectWordIndex = i;
                            }
                        }
                        break;
                    case Interactions.Interaction6:
                        // Each new question restarts the click sequence and clears the
                        // wrong-selection marker.
                        switchClickSprite = 0;
                        firstIncorrectSelection = false;
                        // A positive test_start is divided by 3 with integer division, so 9 gives
                        // question 3 and 10 also gives 3. Zero or a negative value is used
                        // unchanged.
                        if (test_start > 0)
                        {
                            questionCount = test_start / 3;
                        }
                        else
                        {
                            questionCount = test_start;
                        }
                        break;
                    case Interactions.Interaction7:
                        // Each mode check is independent, so every call to Interaction7 advances
                        // ClickSprite by one step on the index chosen for the mode.
                        if (_automation.TestMode == TestModes.Passfml || _automation.TestMode == TestModes.PassfrNoScript)
                        {
                            ClickSprite(correctWordIndex);
                        }
                        if (_automation.TestMode == TestModes.Failfml || _automation.TestMode == TestModes.Failfr)
                        {
                            firstIncorrectSelection = true;
                            ClickSprite(incorrectWordIndex);
                        }
                        // In LaunchMode the automation's own answer list decides. A false answer
                        // clicks the wrong box and adds the Interaction4 flow key, because only
                        // then will the incorrect path be visited.
                        if (_automation.TestMode == TestModes.LaunchMode)
                        {
                            if (_automation.GetAnswer((questionCount).ToString()))
                            {
                                ClickSprite(correctWordIndex);
                            }
                            else
                            {
                                firstIncorrectSelection = true;
                                ClickSprite(incorrectWordIndex);
                                // The key check stops a second wrong answer from adding the same
                                // flow key again.
                                if (!_automation.Flow.ContainsKey(String.Format("{0}.0", Interactions.Interaction4)))
                                {
                                    _automation.Flow.Add(String.Format("{0}.0", Interactions.Interaction4), false);
                                }
                            }
                        }
                        if (_automation.TestMode == TestModes.fmlScript || _automation.TestMode == TestModes.frScript)
                        {
                            // Questions below DataSet 10 follow the fixed key; for example, with
                            // DataSet 2 question 1 is clicked correct and question 2 incorrect. At
                            // 10 or above, every question is answered correctly, which matches
                            // SetFlow leaving out Interaction4.
                            if (DataSet < 10)
                            {
                                if (GetAnswerLocal((questionCount).ToString()))
                                {
                                    ClickSprite(correctWordIndex);
                                }
                                else
                                {
                                    firstIncorrectSelection = true;
                                    ClickSprite(incorrectWordIndex);
                                    if (!_automation.Flow.ContainsKey(String.Format("{0}.0", Interactions.Interaction4)))
                                    {
                                        _automation.Flow.Add(String.Format("{0}.0", Interactions.Interaction4), false);
                                    }
                                }
                            }
                            else
                            {
                                ClickSprite(correctWordIndex);
                            }
                        }
                        break;
                    case Interactions.Interaction1:
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        [State(3)]
        public void Correct_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.Correct_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                       StateManager.State, StateManager.Interaction, e.Message));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {
                    case Interactions.Interaction0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // In the fail modes the correct state must be reached only after a
                        // deliberate wrong click. Reaching it with firstIncorrectSelection still
                        // false means the correct box was chosen first.
                        if ((_automation.TestMode == TestModes.Failfml && firstIncorrectSelection == false) || (_automation.TestMode == TestModes.Failfr && firstIncorrectSelection == false))
                        {
                            _passed = false;
                            _logger.Warning("Test is AllIncorrect TestMode and a correct answer was selected before first selecting an incorrect answer.");
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        [State(4)]
        public void Incorrect_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.Incorrect_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                       StateManager.State, StateManager.Interaction, e.Message));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {
                    case Interactions.Interaction0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case Interactions.Interaction2:
                        // Resetting the step counter lets Interaction3 start a fresh click
                        // sequence for the retry.
                        switchClickSprite = 0;
                        break;
                    case Interactions.Interaction3:
                        // A pass mode should never reach the incorrect path, so the run is marked
                        // failed. The correct box is still clicked so the activity can move on.
                        if (_automation.TestMode == TestModes.Passfml || _automation.TestMode == TestModes.PassfrNoScript)
                        {
                            _passed = false;
                            _logger.Warning("Test is AllCorrect TestMode and an incorrect answer was selected.");
                        }
                        ClickSprite(correctWordIndex);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }

        [State(5)]
        public void End_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.End_State();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                       StateManager.State, StateManager.Interaction, e.Message));
                    _logger.Error(e.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
                switch (_currentInteraction)
                {
                    case Interactions.Interaction0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // On first arrival the flow check can turn _passed false; its result is logged
                    // and posted.
                    case Interactions.Interaction5:
                        if (!_posted)
                        {
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            _posted = true;
                            _logger.Info(String.Format("Final Result = {0} -- Dataset = {1} -- TestMode = {2}", _passed, DataSet, _automation.TestMode.ToString()));
                            _automation.PostFinalResult(_passed);
                        }
                        else
                        {
                            _automation.AutomationLetsGo(this);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.Passed = false;
                _automation.EndTest = true;
            }
        }
        /// <summary>
        /// Registers, with value false, the flow keys of the form "Interaction.0" that the selected
        /// mode expects the run to reach. The wrong-answer Interaction4 key is registered in
        /// advance only for the fail modes and for script modes with DataSet below 10; LaunchMode
        /// adds it later in Main_State if a wrong answer is chosen.
        /// </summary>
        private void SetFlow()
        {
            if (_automation.TestMode == TestModes.Passfml || _automation.TestMode == TestModes.PassfrNoScript)
            {
                _automation.Flow.Add(String.Format("{0}.0", Interactions.Interaction1), false);
                _automation.Flow.Add(String.Format("{0}.0", Interactions.Interaction2), false);
                _automation.Flow.Add(String.Format("{0}.0", Interactions.Interaction3), false);
                _automation.Flow.Add(String.Format("{0}.0", Interactions.Interaction5), false);
            }
            if (_automation.TestMode == TestModes.Failfml || _automation.TestMode == TestModes.Failfr)
            {
                _automation.Flow.Add(String.Format("{0}.0", Interactions.Interaction1), false);
                _automation.Flow.Add(String.Format("{0}.0", Interactions.Interaction2), false);
                _automation.Flow.Add(String.Format("{0}.0", Interactions.Interaction3), false);
                _automation.Flow.Add(String.Format("{0}.0", Interactions.Interaction4), false);
                _automation.Flow.Add(String.Format("{0}.0", Interactions.Interaction5), false);
            }
            if (_automation.TestMode == TestModes.fmlScript || _automation.TestMode == TestModes.frScript)
            {
                _automation.Flow.Add(String.Format("{0}.0", Interactions.Interaction1), false);
                _automation.Flow.Add(String.Format("{0}.0", Interactions.Interaction2), false);
                _automation.Flow.Add(String.Format("{0}.0", Interactions.Interaction3), false);
                if (DataSet < 10)
                {
                _automation.Flow.Add(String.Format("{0}.0", Interactions.Interaction4), false);
                }
                _automation.Flow.Add(String.Format("{0}.0", Interactions.Interaction5), false);
            }
            if (_automation.TestMode == TestModes.LaunchMode)
            {
                _automation.Flow.Add(String.Format("{0}.0", Interactions.Interaction1), false);
                _automation.Flow.Add(String.Format("{0}.0", Interactions.Interaction2), false);
                _automation.Flow.Add(String.Format("{0}.0", Interactions.Interaction3), false);
                _automation.Flow.Add(String.Format("{0}.0", Interactions.Interaction5), false);
            }
        }
        /// <summary>
        /// Each call performs one step of press on the chosen box, release, press on the done
        /// sprite, and release, then advances the counter. The full selection therefore takes four
        /// calls, and calls after the fourth do nothing until the counter is reset to 0.
        /// </summary>
        private void ClickSprite(int spriteIndex)
        {
            switch (switchClickSprite)
            {
                case 0:
                    _automation.Controller.ClickOnSprite(test_answerBoxes[spriteIndex]);
                    switchClickSprite++;
                    break;
                case 1:
                    _automation.Controller.ReleaseMouseButton();
                    switchClickSprite++;
                    break;
                case 2:
                    _automation.Controller.ClickOnSprite(test_doneSprite);
                    switchClickSprite++;
                    break;
                case 3:
                    _automation.Controller.ReleaseMouseButton();
                    switchClickSprite++;
                    break;
            }
        }
        /// <summary>
        /// Splits the text on CRLF and keeps only lines containing '='. Each kept line gives the
        /// part before the first '=' as key and the part after it, up to any second '=', as the
        /// value string. A repeated key is overwritten by its last line, and empty input gives an
        /// empty dictionary.
        /// </summary>
        private Dictionary<string, object> ParseAnswerKeyString(string script)
        {
            // The new dictionary is also stored in the answerKey field and is the same object
            // returned.
            answerKey = new Dictionary<string, object>();
            string[] lines = Regex.Split(script, "\r\n");
            string line;

            for (int i = 0; i < lines.Length; i++)
            {
                line = lines[i];
                if (line.Contains("="))
                {
                    string[] parts = Regex.Split(line, "=");
                    if (answerKey.ContainsKey(parts[0]))
                    {
                        answerKey[parts[0]] = parts[1];
                    }
                    else
                    {
                        answerKey.Add(parts[0], parts[1]);
                    }
                }
            }

            return answerKey;
        }
        /// <summary>
        /// Values are stored as text and parsed with bool.Parse, which accepts true or false in any
        /// letter case. Any other text throws, and the outer catch in Main_State then marks the run
        /// failed.
        /// </summary>
        private bool GetAnswerLocal(string str)
        {
            if (listScriptString.ContainsKey(str))
            {
                return bool.Parse(listScriptString[str].ToString());
            }
            else if (listScriptString.ContainsKey(DEFAULT))
            {
                return bool.Parse(listScriptString[DEFAULT].ToString());
            }
            else
            {
                return true;
            }
        }
    }
}
