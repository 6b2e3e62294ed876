/*
 * Drives the Spanish sight-word practice activity automatically by subclassing it: each numbered
 * state method first runs the base activity's step for that state, then adds automated input at
 * particular interactions. The constructor registers one flow key per state, and each state calls
 * VerifyFlow at interaction 0. In state 5, interaction 1 decides from the test mode whether to aim
 * at the target word, and interaction 100 alternates through actionSwitcher between clicking a
 * word and checking whether the score meter rose. State 6 uses the automation's State counter to
 * verify the flow, log, post the result once, and then finish.
 */
using System;
using SelvoVel;
using SelvoVel.PalabrasFrecuentesPractica;
using Lanvania.Automation;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.Test_PalabrasFrecuentesPractica
{
    /// <summary>
    /// The activity is declared under three test modes, each paired with a language and a flag.
    /// </summary>
    [AutomationModeAttribute(TestModes.IncorrectTestMode, Language.SPANISH, true)]
    [AutomationModeAttribute(TestModes.RandomTestMode, Language.ENGLISH, false)]
    [AutomationActivityTest]
    [AutomationModeAttribute(TestModes.CorrectTestMode, Language.SPANISH, true)]
    public class Test_PalabrasFrecuentesPractica : PalabrasFrecuentesPractica.PalabrasFrecuentesPractica
    {
        /// <summary>
        /// Upper bound on _timesThrough for the rocket clicks in state 2.
        /// </summary>
        const int TWO = 2;
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        private DateTime _startTime;
        private readonly IDateTime _dateTime;
        /// <summary>
        /// Stays -1 until the first state method copies StateManager.Interaction into it.
        /// </summary>
        private int _currentInteraction = -1;
        private int _timesThrough = 0;
        public override bool IsPrintingEnabled
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Starts at 1 and goes up by one for each word clicked; it only feeds the log lines.
        /// </summary>
        private int _shootCount = 1;
        /// <summary>
        /// Starts true and is set false by Tests or by the VerifyFlowAtEnd result; its final value
        /// is what state 6 posts.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Becomes true after the fourth wrap-up step, so the result is posted only once.
        /// </summary>
        private bool _posted = false;
        private readonly Random _randomInt = new Random();
        /// <summary>
        /// True only in CorrectTestMode, so in the incorrect and random modes FindWord clicks words
        /// that are not the target.
        /// </summary>
        private bool _correct;
        /// <summary>
        /// Score meter height recorded before a click; Tests counts a rise above it as a correct
        /// answer.
        /// </summary>
        private double _oldScoreBar;
        /// <summary>
        /// Milliseconds Tests waits after _startTime before returning to find_word.
        /// </summary>
        private int waitTime = 500;
        /// <summary>
        /// Takes the values "find_word" and "tests", selecting which step interaction 100 of state
        /// 5 runs.
        /// </summary>
        private string actionSwitcher = "find_word";
        /// <summary>
        /// Set by FindWord to "correct" or "incorrect"; Tests compares it with what the score meter
        /// shows.
        /// </summary>
        private string _expectedResult;

        #region Adaptive logic
        int _consecutiveCorrects = 0;
        private bool _moveOn = true;
        private string[] DifficultyLevels = new string[] { "Easy", "Medium", "Hard" };
        /// <summary>
        /// Index into DifficultyLevels; IncreaseLevel stops at "Hard", so it never goes above 2.
        /// </summary>
        private int _difficultyIndex = 0;
        private string _currentDifficultyLevel = "Easy";
        #endregion

        public Test_PalabrasFrecuentesPractica(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime)
            : base(dependencies, dateTime)
        {
            _dateTime = dateTime;
            _automation = auto;
            _logger = dependencies.Logger;
            // The helper is set up before the flow keys are added to it.
            _automation.SetupAutomation(this, true);

            // Adds keys "1.0" through "6.0", one for interaction 0 of each state, all starting as
            // false.
            _automation.Flow.Add(string.Format("{0}.0", 1), false);
            _automation.Flow.Add(string.Format("{0}.0", 2), false);
            _automation.Flow.Add(string.Format("{0}.0", 3), false);
            _automation.Flow.Add(string.Format("{0}.0", 4), false);
            _automation.Flow.Add(string.Format("{0}.0", 5), false);
            _automation.Flow.Add(string.Format("{0}.0", 6), false);
        }

        [State(1)]
        public void State1()
        {
            // The end check runs first; when it is true the activity finishes and no step runs.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                // The inner try keeps an activity error apart from an automation error, so the
                // switch below still runs after the base step throws.
                try
                {
                    SpanishGameSetupState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(2)]
        public void State2()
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
                    SpanishGameIntroState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // Resets the rocket click counter before interaction 3 uses it.
                    case 2:
                        _timesThrough = 0;
                        break;
                    case 3:
                        if (_timesThrough < TWO)
                        {
                            // Clicks one randomly chosen rocket when no click is in progress,
                            // otherwise lets go of the mouse; with three choices RandomHelper
                            // returns 0, 1 or 2.
                            if(!_automation.Controller.IsProcessingClick)
                                ClickOnSprite(Test_VehicleChoices[RandomHelper(_randomInt, Test_VehicleChoices.Count)].Rocket, true);
                            else
                                _automation.Controller.ReleaseMouseButton();
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(3)]
        public void State3()
        {
            // This state has no automated input of its own; it hands the base PickCopilot step to
            // the helper.
            _automation.EmptyAutomationState(PickCopilot, StateManager.State, StateManager.Interaction);
        }

        [State(4)]
        public void State4()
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
                    SpanishReviewSightWords();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // Any interaction other than 0 resets _timesThrough.
                    default:
                        _timesThrough = 0;
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(5)]
        public void State5()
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
                    GameLoopState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 1:
                        // Sets up the shooting loop: the aim comes from the test mode, the wait
                        // timer starts, and the meter baseline is taken if the meter exists.
                        _correct = SetCorrectIncorrect();
                        _startTime = _dateTime.Now;
                        if(Test_ScoreMeter != null)
                            _oldScoreBar = Test_ScoreMeter.Height;
                        break;
                    // Runs on each call during interaction 100, so FindWord and Tests take turns
                    // as actionSwitcher changes.
                    case 100:
                        switch (actionSwitcher)
                        {
                            case "find_word":
                                FindWord();
                                break;
                            case "tests":
                                Tests();
                                break;
                            default:
                                break;
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(6)]
        public void State6()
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
                    SpanishWrapUpState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 11:
                        if(!_posted)
                        {
                            // _automation.State acts as a step counter and moves on one step per
                            // call: 0 checks the flow, 1 logs, 2 posts, 3 sets _posted. Later
                            // calls go to the else branch and end the activity.
                            switch (_automation.State)
                            {
                                case 0:
                                    _passed = _automation.VerifyFlowAtEnd(_passed);
                                    _automation.State++;
                                    break;
                                case 1:
                                    _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode + " Dataset: " + DataSet);
                                    _automation.State++;
                                    break;
                                case 2:
                                    _automation.PostFinalResult(_passed);
                                    _automation.State++;
                                    break;
                                case 3:
                                    _posted = true;
									break;
                            }
                        }
                        else
                            _automation.AutomationLetsGo(this);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Handlers are attached before the click, and each one removes itself when it fires, so
        /// each press logs once.
        /// </summary>
        private void ClickOnSprite(ISprite s, bool center = false, int buttonid = 0, float xoffset = 0, float yoffset = 0, int maxFindSteps = 10)
        {
            s.PressBegan += button_PressBegan;
            s.PressEnded += button_PressEnded;
            _automation.Controller.ClickOnSprite(s, center, buttonid, xoffset, yoffset, maxFindSteps);
        }

        void button_PressEnded(object sender, PressEventArgs e)
        {
            _logger.Debug("Click Ended");
            ISprite s = (ISprite)sender;
            s.PressEnded -= button_PressEnded;
        }

        void button_PressBegan(object sender, PressEventArgs e)
        {
            _logger.Debug("Click Began");
            ISprite s = (ISprite)sender;
            s.PressBegan -= button_PressBegan;
        }

        private bool SetCorrectIncorrect()
        {
            if (_automation.TestMode == TestModes.CorrectTestMode)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns a value from 0 up to range minus one.
        /// </summary>
        private int RandomHelper(Random randint, int range)
        {
            return randint.Next(range);
        }

        private void FindWord()
        {
            // Only shoots when the controller is idle; a click in progress means a shot was fired,
            // so control passes to Tests.
            if (!_automation.Controller.IsProcessingClick)
            {
                foreach (IGraphic i in Test_Words)
                {
                    // Only words that are not grayed and have ScreenY strictly between 0 and 560
                    // are considered.
                    if (!i.IsGrayed && i.ScreenY > 0 && i.ScreenY < 560)
                    {
                        // Aims at the horizontal centre, 90% of the way down the word; ScreenX
                        // 100, Width 80, ScreenY 200 and Height 50 give (140, 245).
                        Point p = new Point(i.ScreenX + i.Width / 2, i.ScreenY + i.Height * .9);
                        // The word's text is read from its first child. A correct run shoots the
                        // word that matches Test_CurrentTarget, and other runs shoot a word that
                        // does not.
                        if (_correct && ((IText)i.Children[0]).GetText() == Test_CurrentTarget)
                        {
                            _expectedResult = "correct";
                            // Checked again inside the loop, so once a click starts in this pass
                            // the later matching words are skipped.
                            if (!_automation.Controller.IsProcessingClick)
                            {
                                _logger.Info(string.Format("              @@@@@@@@@  Automation Shoot Count = ({0}), Shooting word - ({1})  @@@@@@@@",_shootCount,Test_CurrentTarget));
                                _shootCount++;
                                _automation.Controller.ClickOnPoint(p);
                            }
                        }
                        else if (!_correct && ((IText)i.Children[0]).GetText() != Test_CurrentTarget)
                        {
                            _expectedResult = "incorrect";
                            if (!_automation.Controller.IsProcessingClick)
                            {
                                _logger.Info(string.Format("              @@@@@@@@@  Automation Shoot Count = ({0}), Shooting word - ({1})  @@@@@@@@", _shootCount, ((IText)i.Children[0]).GetText()));
                                _shootCount++;
                                _automation.Controller.ClickOnPoint(p);
                            }
                        }
                    }
                }
            }
            else
            {
                // Restarts the wait timer and switches to Tests, letting go of the mouse so the
                // press completes.
                _startTime = _dateTime.Now;
                _correct = this.SetCorrectIncorrect();
                actionSwitcher = "tests";
                _automation.Controller.ReleaseMouseButton();
            }
        }

        private void Tests()
        {
            // _moveOn is set true on every call, so the wait-time check below always applies.
            _moveOn = true;
            if (Test_ScoreMeter.Height > _oldScoreBar)
            {

                #region Adaptive logic
                // A meter rise counts as a correct answer; the baseline moves up so the same rise
                // is not counted twice.
                _consecutiveCorrects++;
                _oldScoreBar = Test_ScoreMeter.Height;
                // Equality is tested, so the level goes up only when the count hits the threshold
                // exactly; IncreaseLevel resets the count to 0 unless the level is already Hard.
                if (_consecutiveCorrects == Test_ConsecutiveCorrectToAdvance)
                    IncreaseLevel();
                #endregion


                // A rise while aiming at a wrong word means the activity accepted the shot, so the
                // test fails.
                if(_expectedResult != "correct")
                {
                    _logger.Error("Intended to select a correct asteroid, but selected an incorrect one.");
                    _passed = false;
                }
            }
            else if (!_moveOn)
                actionSwitcher = "tests";
            // Returns to shooting once more than waitTime has passed; with _startTime at 0 ms, a
            // call at 600 ms switches back and one at 400 ms does not.
            if (_moveOn && (_dateTime.Now - _startTime).TotalMilliseconds > waitTime)
            {
                if (_automation.Controller.IsProcessingClick)
                    _automation.Controller.ReleaseMouseButton();
                actionSwitcher = "find_word";
            }
            return;
        }

        private void IncreaseLevel()
        {
            // Moves Easy to Medium to Hard. At Hard nothing changes, and the count is not reset,
            // so it goes past the threshold and no further increase fires.
            if (_currentDifficultyLevel != "Hard")
            {
                _difficultyIndex++;
                _currentDifficultyLevel = DifficultyLevels[_difficultyIndex];
                _logger.Info("Difficulty level now set to: " + _currentDifficultyLevel + ". Consecutive count reset to 0.");

                _consecutiveCorrects = 0;
            }
        }
    }
}
