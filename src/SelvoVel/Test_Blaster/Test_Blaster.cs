/*
 * Runs the asteroid word-shooting activity under automation across six states, choosing answers at
 * random and checking how the score meter reacts. States 1 and 3 hand their base step to
 * EmptyAutomationState. The others end on request, run the base step, then act on the interaction
 * read on entry. In the game loop, interaction 100 alternates between FindWord, which clicks a
 * word meant to be right or wrong, and Tests, which reads the score meter, counts consecutive
 * corrects and raises the difficulty. Failures clear _passed, which the final state verifies and
 * posts once.
 */
using SelvoVel.Blaster;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;
using System;

namespace SelvoVel.Test_Blaster
{
    [AutomationActivityTestAttribute]
    public class Test_Blaster : Activities.Blaster.Blaster
    {
        #region Variables

        /// <summary>
        /// Upper bound compared with _timesThrough before a vehicle is clicked in State2.
        /// </summary>
        private const int TWO = 2;
        readonly IAutomation _automation;
        readonly ILogger _logger;
        DateTime _startTime;
        readonly IDateTime _dateTime;
        private int _currentInteraction = -1;
        private bool _passed = true;
        private bool _posted = false;
        /// <summary>
        /// One shared source for the correct/incorrect roll and for the random vehicle index.
        /// </summary>
        readonly Random _randomInt = new Random();
        private int _timesThrough;
        /// <summary>
        /// Whether the next FindWord click should hit the target word. SetCorrectIncorrect rolls
        /// it, and it comes out true nine times in ten.
        /// </summary>
        private bool _correct;
        /// <summary>
        /// Score meter height seen last; a taller meter in Tests counts as a correct answer.
        /// </summary>
        private double _oldScoreBar;
        /// <summary>
        /// Set by FindWord to "correct" or "incorrect" for the word it clicked, and checked by
        /// Tests when the meter rises.
        /// </summary>
        private string _expectedResult;
        /// <summary>
        /// Milliseconds Tests waits after a click is released before going back to FindWord.
        /// </summary>
        private int waitTime = 500;
        /// <summary>
        /// Selects which step interaction 100 runs, "find_word" or "tests"; any other value runs
        /// neither.
        /// </summary>
        private string actionSwitcher = "find_word";
        private int _consecutiveCorrects = 0;
        private bool _moveOn = true;
        /// <summary>
        /// Indexed by _difficultyIndex. IncreaseLevel stops at "Hard", so the index never passes 2.
        /// </summary>
        string[] DifficultyLevels = { "Easy", "Medium", "Hard" };
        int _difficultyIndex = 0;
        string _currentDifficultyLevel = "Easy";

        #endregion

        public Test_Blaster(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime)
            : base(dependencies, dateTime)
        {
            this._dateTime = dateTime;
            this._automation = auto;
            this._logger = dependencies.Logger;

            // automation takes this activity and uses reflection to find the StateMachine
            _automation.SetupAutomation(this, true);

            //Can pass a boolean for Extra vs Core flow.
            _automation.Flow.Add(string.Format("{0}.{1}", 1, 0), false);
            // Keys "1.0" to "6.0" are each state at interaction 0, matching the VerifyFlow call in
            // each state's case 0.
            _automation.Flow.Add(string.Format("{0}.{1}", 2, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 3, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 4, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 5, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 6, 0), false);
        }
        
        #region StateMachine

        [State(1)] //This is current interaction 0/ State.BuildGame
        public void State1()
        {
            // Runs GameSetupState through EmptyAutomationState with the current state and
            // interaction. It does not use the end check, nested error handling and switch that
            // the other states use.
            _automation.EmptyAutomationState(GameSetupState, StateManager.State, StateManager.Interaction);
        }

        [State(2)] //This is current interaction 0
        public void State2()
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
                    try { GameIntro(); }
                    catch (Exception exc)
                    {
                        _automation.LogActivityError(exc, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction) /* these are all for debugging/info only */
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 2:
                            // Resets the vehicle-click counter before interaction 3 compares it
                            // with TWO.
                            _timesThrough = 0;
                            break;
                        case 3:
                            if (_timesThrough < TWO)
                            {
                                // Alternates per call: a free controller starts a press on the
                                // rocket of a randomly indexed vehicle, and a busy one releases
                                // that press.
                                if (!_automation.Controller.IsProcessingClick)
                                    this.ClickOnSprite(Test_VehicleChoices[RandomHelper(_randomInt, Test_VehicleChoices.Count)].Rocket, true);
                                else
                                    _automation.Controller.ReleaseMouseButton();
                            }
                            break;
                        default:
                            break;
                    }

                }
                catch (Exception exc)
                {
                    _automation.LogAutomationError(exc, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(3)] //This is PickCopilot/State.PickName, interaction 0
        public void State3()
        {
            _automation.EmptyAutomationState(PickCopilot, StateManager.State, StateManager.Interaction);
        }

        [State(4)] //This is Game Story/KaraokeState, current interaction 0
        public void State4()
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
                    try { ReviewSightWords(); }
                    catch (Exception exc)
                    {
                        _automation.LogActivityError(exc, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction) /* these are all for debugging/info only */
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        default:
                            // Every interaction of this state other than 0 resets _timesThrough.
                            _timesThrough = 0;
                            break;

                    }
                }
                catch (Exception exc)
                {
                    _automation.LogAutomationError(exc, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(5)] //This is the GameLoop/State.MainState, current interaction 1
        public void State5()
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
                    try { GameLoopState(); }
                    catch (Exception exc)
                    {
                        _automation.LogActivityError(exc, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction) // these are all for debugging/info only 
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 1:
                            // Interaction 1 prepares the first round: it rolls correct or
                            // incorrect, starts the timer and records the meter height if the
                            // meter exists.
                            _correct = SetCorrectIncorrect();
                            _startTime = _dateTime.Now;
                            if (Test_ScoreMeter != null)
                                _oldScoreBar = Test_ScoreMeter.Height;
                            break;
                        case 100:
                            // Each call at interaction 100 runs one step. FindWord switches to
                            // "tests" after its click, and Tests switches back once waitTime has
                            // passed.
                            switch (actionSwitcher)
                            {
                                case "find_word":
                                    FindWord();
                                    break;
                                case "tests":
                                    Tests();
                                    break;
                            }
                            break;
                        default:
                            break;
                    }
                }

                catch (Exception exc)
                {
                    _automation.LogAutomationError(exc, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(6)] //This is the end of the Game/State.Complete, current interaction 0
        public void State6()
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
                    try { WrapUpState(); }
                    catch (Exception exc)
                    {
                        _automation.LogActivityError(exc, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction) /* these are all for debugging/info only */
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 9:
                            // Posts once at interaction 9; _posted stops a repeat post if the
                            // state runs again at that interaction.
                            if (!_posted)
                            {
                                _logger.Info("***DEBUG*** - Final result posted", false);
                                _posted = true;
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                _automation.PostFinalResult(_passed);
                            }
                            break;
                        case 10:
                            // Interaction 10 hands control back to the automation.
                            _automation.AutomationLetsGo(this);
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception exc)
                {
                    _automation.LogAutomationError(exc, StateManager.State, StateManager.Interaction);
                }
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Attaches press handlers that only log, then lets the controller click. Each handler
        /// removes itself the first time it fires.
        /// </summary>
        private void ClickOnSprite(ISprite s, bool center = false, int buttonid = 0, float xoffset = 0, float yoffset = 0, int maxFindSteps = 10)
        {
            s.PressBegan += new EventHandler<PressEventArgs>(button_PressBegan);
            s.PressEnded += new EventHandler<PressEventArgs>(button_PressEnded);
            this._automation.Controller.ClickOnSprite(s, center, buttonid, xoffset, yoffset, maxFindSteps);
        }

        private void button_PressEnded(object sender, PressEventArgs e)
        {
            this._logger.Debug("Click Ended");
            ISprite n = (ISprite)sender;
            // Removal works with a newly built delegate because C# delegates for the same method
            // and target compare equal.
            n.PressEnded -= new EventHandler<PressEventArgs>(button_PressEnded);
        }

        private void button_PressBegan(object sender, PressEventArgs e)
        {
            this._logger.Debug("Click Began");
            ISprite s = (ISprite)sender;
            s.PressBegan -= new EventHandler<PressEventArgs>(button_PressBegan);
        }

        /// <summary>
        /// random.Next(10) gives 0 to 9 and only 9 is above 8, so this returns false one time in
        /// ten and true otherwise.
        /// </summary>
        private bool SetCorrectIncorrect()
        {
            int diceRoll = RandomHelper(_randomInt, 10);
            if (diceRoll > 8)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Returns a value from 0 up to range - 1.
        /// </summary>
        private int RandomHelper(Random random, int range)
        {
            return random.Next(range);
        }

        private void FindWord()
        {
            // With no click in progress, it looks for a word to hit. With a click in progress, it
            // releases it and moves on to Tests.
            if (!_automation.Controller.IsProcessingClick)
            {
                foreach (var item in Test_Words)
                {
                    if (!item.IsGrayed && item.ScreenY > 0 && item.ScreenY < 560)
                    //The max/min looms that the words are on the asteroids, not behind them
                    {
                        // Aims at the horizontal centre, 90% of the way down the word. For
                        // example, a word at (100, 200) sized 80 by 40 is clicked at (140, 236).
                        var clickPoint = new Point(item.ScreenX + (item.Width / 2), item.ScreenY + (item.Height * 0.9));
                        // A correct round clicks a word whose first child's text equals the
                        // target; an incorrect round clicks any word whose text differs.
                        if (_correct && ((IText)item.Children[0]).GetText() == Test_CurrentTarget)
                        {
                            _expectedResult = "correct";
                            if (!_automation.Controller.IsProcessingClick) //If program is processing any automation click, it will not continue on.
                                _automation.Controller.ClickOnPoint(clickPoint);
                        }
                        else if (!_correct && ((IText)item.Children[0]).GetText() != Test_CurrentTarget)
                        {
                            _expectedResult = "incorrect";
                            if (!_automation.Controller.IsProcessingClick)//If program is processing any automation click, it will not continue on.
                                _automation.Controller.ClickOnPoint(clickPoint);
                        }
                    }
                }
            }
            else
            {
                // The release starts the timer Tests waits on and rolls the next round's
                // correct/incorrect choice before switching.
                _startTime = _dateTime.Now;
                _correct = SetCorrectIncorrect();
                actionSwitcher = "tests";
                _automation.Controller.ReleaseMouseButton();
            }
        }

        void Tests()
        {
            _moveOn = true;
            // A rise in the meter's height is taken as a correct answer, and the new height
            // becomes the baseline.
            if (Test_ScoreMeter.Height > _oldScoreBar)
            {
                _consecutiveCorrects += 1;
                _oldScoreBar = Test_ScoreMeter.Height;
                // Raises the difficulty when the streak reaches the threshold. IncreaseLevel
                // resets the streak except at Hard, where the count keeps growing and this
                // equality is not met again.
                if (_consecutiveCorrects == Test_ConsecutiveCorrectToAdvance)
                    IncreaseLevel();
                // A rise after a click meant to be wrong marks the run failed.
                if (_expectedResult != "correct")
                {
                    _logger.Error("Intended to select a correct asteroid, but selected an incorrect one.");
                    _passed = false;
                }
            }
            else if (!_moveOn)
                actionSwitcher = "tests";
            if (_moveOn == true)
                if (((_dateTime.Now - _startTime).TotalMilliseconds) > waitTime)
                {
                    // Once more than waitTime ms have passed since the release (for example 501
                    // against 500), any held click is released and the next round starts with
                    // FindWord.
                    if (_automation.Controller.IsProcessingClick)
                        _automation.Controller.ReleaseMouseButton();
                    actionSwitcher = "find_word";

                }
        }


        /// <summary>
        /// Moves from Easy to Medium to Hard, resetting the streak each time; at Hard it changes
        /// nothing.
        /// </summary>
        void IncreaseLevel()
        {
            if (_currentDifficultyLevel != "Hard")
            {
                _difficultyIndex += 1;
                _currentDifficultyLevel = DifficultyLevels[_difficultyIndex];
                _logger.Info("Difficulty level now set to: " + _currentDifficultyLevel + ". Consecutive count reset to 0.", false);
                _consecutiveCorrects = 0;
            }
        }

        public override bool IsPrintingEnabled => true;

        #endregion
    }
}
