/*
 * Drives the SpellBallShowdown activity on its own and checks that it reaches the expected states.
 * The constructor registers this class with the automation and uses SetFlow to fill
 * _automation.Flow with "state.interaction" keys that a run should visit. Each State override runs
 * the base state, then acts on the interaction that was current on entry. State 2 plays a round:
 * it waits for the word audio to stop, then clicks balls to spell the word correctly or
 * incorrectly. States 3, 4 and 5 check the outcome against the test mode, and state 6 posts the
 * final pass/fail result once.
 */
using System;
using Lanvania.Automation;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;
using TouchScript.Gestures;
using UnityEngine;

namespace SelvoVel.Test_SpellBallShowdown
{
    /// <summary>
    /// Registered as an automation test for the AllIncorrect and AllCorrect modes; the code also
    /// handles TestModes.None, where the answer for each question comes from _automation.GetAnswer.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.AllIncorrect)]    
    [AutomationMode(TestModes.AllCorrect)]
    public class Test_SpellBallShowdown : Activities.SpellBallShowdown.SpellBallShowdown
    {
        /// <summary>
        /// Milliseconds that must pass after the last ball click before state 2.4 tries another;
        /// checked against _clicked.
        /// </summary>
        private const int MinWaitTime = 250;
        /// <summary>
        /// Starts true and is only ever set to false by the outcome checks in states 3, 4 and 5;
        /// state 6.5 then passes it through VerifyFlowAtEnd.
        /// </summary>
        private bool _passed = true;
        private int _currentInteraction;
        /// <summary>
        /// Incremented at the start of each 2.3 round, so the first question is 1; its string form
        /// is the key passed to GetAnswer there and in states 3 and 4.
        /// </summary>
        private int _questionNum = 0;
        /// <summary>
        /// Set to "correct" or "incorrect" whenever a ball is chosen in 2.4; State5 fails the test
        /// unless it holds "incorrect".
        /// </summary>
        private string _spell;
        private DateTime _started;
        /// <summary>
        /// Set true when a round starts and cleared by a_Stopped; state 2.4 clicks nothing while it
        /// is true.
        /// </summary>
        private bool _audioPlaying;
        private bool _audioSetup;
        bool _correctSpelling = true;
        /// <summary>
        /// One flag per ball, indexed by the ball's Vars["index"] and cleared at each 2.3, so no
        /// ball is chosen twice in a round; an index outside 0 to 7 throws and is logged by the
        /// outer catch.
        /// </summary>
        readonly bool[] _used = new bool[8];
        /// <summary>
        /// Position in CurrentWord of the next letter to click; it advances only after a click that
        /// passed the hit test and is reset at 2.3 and in State5.
        /// </summary>
        private int _letterindex;
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Makes state 6.5 post the final result only on its first pass.
        /// </summary>
        private bool _posted;
        private bool _letsGo
        {
            get { return _automation.EndTest; }
            set { _automation.EndTest = value; }
        }

        /// <summary>
        /// Time of the last ball click, first set in the constructor so the 250 ms gate also
        /// applies to the first click.
        /// </summary>
        private DateTime _clicked;
        private IDateTime _dateTime;

        /// <summary>
        /// SetFlow runs last, after SetupAutomation has been given this activity, because it reads
        /// _automation.TestMode to pick the expected keys.
        /// </summary>
        public Test_SpellBallShowdown(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime)
            : base(dependencies)
        {
            _automation = auto;
            _logger     = dependencies.Logger;
            _automation.SetupAutomation(this, true);
            _dateTime = dateTime;
            _started = _dateTime.Now;
            _clicked = _dateTime.Now;
            SetFlow();
        }

        /// <summary>
        /// State 1 is handed to the automation with the base State1, so nothing test-specific
        /// happens here.
        /// </summary>
        [State(1)]
        public new void State1()
        {
            _automation.EmptyAutomationState(base.State1, StateManager.State, StateManager.Interaction);
        }
        [State(2)]
        public new void State2()
        {
            // Each state override follows this pattern: end the activity if the automation asks
            // for it, otherwise run the base state in its own try so activity errors and
            // automation errors are logged apart.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    // Captured before base.State2 runs, so the switch acts on the interaction
                    // current on entry even if the base state moves on.
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.State2();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0: //STARTING
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case 2: //SET UP FOR THE LISTEN
                            // The flag makes each Words audio get one Stopped handler; without it,
                            // every pass through 2.2 would add another subscription.
                            if (!_audioSetup)
                            {
                                foreach (var a in Words)
                                {
                                    a.Stopped += a_Stopped;
                                }
                                _audioSetup = true;
                            }
                            break;
                        case 3: //LISTENING
                            _logger.Info("***DEBUG*** - Begin 2.3");
                           
                            //set up this round
                            _questionNum++;
                            // Blocks clicking in 2.4 until any Words audio raises Stopped.
                            _audioPlaying = true;
                            for (int i = 0; i < _used.Length; i++)
                            {
                                _used[i] = false;
                            }

                            //determine if the words correct or incorrect
                            if (_automation.TestMode == TestModes.AllCorrect)
                            {
                                _logger.Info("Spell " + CurrentWord + " correct");
                                _correctSpelling = true;
                            }
                            if (_automation.TestMode == TestModes.AllIncorrect)
                            {
                                _correctSpelling = false;
                                _logger.Info("Spell " + CurrentWord + " incorrect");
                            }
                            // In None mode, GetAnswer for the question number chooses the path,
                            // and the Flow keys that path must reach are added now; the
                            // ContainsKey guards stop a key being added twice when later questions
                            // take the same path.
                            if (_automation.TestMode == TestModes.None)
                            {
                                // For example, on the third question GetAnswer("3") returning true
                                // expects "3.0", while false expects "4.0" and "5.0".
                                if (_automation.GetAnswer(_questionNum.ToString()))
                                {
                                    _logger.Info("Spell " + CurrentWord + " correct");
                                    _correctSpelling = true;

                                    //tell _automation to test this path
                                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 3)))
                                        _automation.Flow.Add(string.Format("{0}.0", 3), false);
                                }
                                else
                                {
                                    _correctSpelling = false;
                                    _logger.Info("Spell " + CurrentWord + " incorrect");

                                    //tell _automation to test these paths
                                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 4)))
                                        _automation.Flow.Add(string.Format("{0}.0", 4), false);
                                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 5)))
                                        _automation.Flow.Add(string.Format("{0}.0", 5), false);
                                }
                            }

                            //reset the letter index
                            _letterindex = 0; 
                            break;

                        case 4: // SPELL
                            // Example: a click at time t means a pass at t+100 ms leaves at once,
                            // and a pass at t+260 ms goes on to choose a ball.
                            if((_dateTime.Now-_clicked).TotalMilliseconds < MinWaitTime) break;
                            _logger.Info("*** DEBUG *** - Begin 2.4");
                            if(_audioPlaying)
                                break;
                            // While the controller is still handling a click, this pass releases
                            // mouse button 0 instead of starting another click.
                            if (!_automation.Controller.IsProcessingClick)
                            {
                                _logger.Info("_letterindex is set to: "+_letterindex);
                                // The letter to match is taken by position; _letterindex moves
                                // forward one letter per successful click.
                                char _currentLetter = CurrentWord[_letterindex];
                                //find a ball that matches the letter
                                foreach (IGraphic ball in Basketballs)
                                {
                                    // Each ball carries its slot number and its letter in Vars;
                                    // the slot number indexes _used.
                                    int ballIndex = (int)ball.Vars["index"];
                                    string letter = (string)ball.Vars["letter"];
                                    
                                    if (_correctSpelling)
                                    {
                                        _logger.Info("*** DEBUG *** - _correctSpelling");
                                        // Matches the ball's letter as is or in upper case: ball
                                        // "a" with target 'A' matches through ToUpper, but ball
                                        // "A" with target 'a' does not.
                                        if (!_used[ballIndex] && (letter == _currentLetter.ToString() || letter.ToUpper() == _currentLetter.ToString()))
                                        {
                                            _spell = "correct";
                                            _used[ballIndex] = true;
                                            _automation.Controller.SetMousePosition(_automation.Controller.GetCenterPoint(ball));
                                            // The ball stays marked used and the loop stops even
                                            // if the hit test fails, so the next pass keeps the
                                            // same letter index and tries another ball.
                                            if (ball.HitTest(_automation.Controller.GetCenterPoint(ball)))
                                            {
                                                ClickOnBall(ball);
                                                _letterindex++;
                                            }
                                            // Stops after the first candidate, so each pass
                                            // chooses at most one ball.
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        _logger.Info("*** DEBUG *** - _INcorrectSpelling");
                                        // For an incorrect spelling, the first unused ball in
                                        // Basketballs order is chosen whatever its letter, so the
                                        // balls are clicked in collection order.
                                        if (!_used[ballIndex])
                                        {
                                            // While test_timesSpelled is 1, "5.0" is added to the
                                            // expected flow if it is not already there.
                                            if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 5)) && test_timesSpelled == 1 )
                                                _automation.Flow.Add(string.Format("{0}.0", 5), false);
                                            _spell = "incorrect";
                                            _used[ballIndex] = true;
                                            _automation.Controller.SetMousePosition(_automation.Controller.GetCenterPoint(ball));
                                            if (ball.HitTest(_automation.Controller.GetCenterPoint(ball)))
                                            {
                                                ClickOnBall(ball);
                                                _letterindex++;
                                            }
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Releases the button so the pending click can complete before a
                                // later pass chooses the next ball.
                                _automation.Controller.ReleaseMouseButton(0);
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Entering state 3 fails the test in AllIncorrect mode, and in None mode when GetAnswer
        /// for this question was false.
        /// </summary>
        [State(3)]
        public new void State3()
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
                        base.State3();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0: //STARTING
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Checks the mode on entry to state 3: in AllIncorrect this state must
                            // not be reached.
                            if (_automation.TestMode == TestModes.AllIncorrect)
                            {
                                _logger.Error(string.Format("Test mode is AllIncorrect and we hit the incorrect answer state. The only way to hit this is if the letters are not scrambled so the word is spelled out correctly for the student. Spelled Word = {0} and Target Word is = {1} and Dataset = {2}", test_spelledWord, CurrentWord, DataSet));
                                _passed = false;
                            }
                            if (_automation.TestMode == TestModes.None)
                            {
                                if (!_automation.GetAnswer(_questionNum.ToString()))
                                {
                                    _logger.Error(string.Format("Test mode is AllIncorrect and we hit the incorrect answer state. The only way to hit this is if the letters are not scrambled so the word is spelled out correctly for the student. Spelled Word = {0} and Target Word is = {1} and Dataset = {2}", test_spelledWord, CurrentWord, DataSet));
                                    _passed = false;
                                }
                            }
                            break;
                    }                    
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Entering state 4 fails the test in AllCorrect mode, and in None mode when GetAnswer for
        /// this question was true.
        /// </summary>
        [State(4)]
        public new void State4()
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
                        base.State4();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0: //STARTING
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            if (_automation.TestMode == TestModes.AllCorrect)
                            {
                                _logger.Error(string.Format("Test mode is AllCorrect and we hit the incorrect answer state. Spelled Word = {0} and Target Word is = {1}", test_spelledWord, CurrentWord));
                                _passed = false;
                            }
                            if (_automation.TestMode == TestModes.None)
                            {
                                if (_automation.GetAnswer(_questionNum.ToString()))
                                {
                                    _logger.Error(string.Format("Test mode is AllCorrect and we hit the incorrect answer state. Spelled Word = {0} and Target Word is = {1}", test_spelledWord, CurrentWord));
                                    _passed = false;
                                }
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Entering state 5 passes only if the last ball chosen in 2.4 was chosen for an incorrect
        /// spelling.
        /// </summary>
        [State(5)]
        public new void State5()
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
                        base.State5();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0: //STARTING
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            if (_spell != "incorrect")
                            {
                                _passed = false;
                            }
                            // Resets the letter index so the next spelling attempt starts again
                            // from the word's first letter.
                            _letterindex = 0;
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// State 6 verifies its flow entry at interaction 0 and finishes the run at interaction 5.
        /// </summary>
        [State(6)]
        public new void State6()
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
                        base.State6();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0: //STARTING
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 5:
                            // The first pass checks the visited flow and posts the result; later
                            // passes call AutomationLetsGo instead of posting again.
                            if (!_posted)
                            {
                                // VerifyFlowAtEnd receives the outcome of the state checks and
                                // returns the value that is logged and posted.
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                _posted = true;
                                _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode + " Dataset: " + DataSet);
                                _automation.PostFinalResult(_passed);
                            }
                            else
                            {
                                _automation.AutomationLetsGo(this);
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }
        /// <summary>
        /// On the reward screen, the automation is told to proceed only at interaction 53; other
        /// interactions just run the base state.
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
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 53:
                            _automation.AutomationLetsGo(this);
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Allows state 2.4 to start clicking once any word audio has stopped.
        /// </summary>
        private void a_Stopped(object sender, AudioEventArgs e)
        {
            _audioPlaying = false;
        }

        /// <summary>
        /// Attaches the press handlers and records the click time for the 250 ms gate before the
        /// controller clicks the sprite.
        /// </summary>
        private void ClickOnBall(ISprite ball)
        {
            ball.PressBegan += ball_PressBegan;
            ball.PressEnded += ball_PressEnded;
            _clicked = _dateTime.Now;
            _automation.Controller.ClickOnSprite(ball);
        }

        /// <summary>
        /// Each press handler removes its own subscription when it fires, so the handlers added in
        /// ClickOnBall run once per press.
        /// </summary>
        void ball_PressEnded(object sender, PressEventArgs e)
        {
            if (_automation.Verbose) _logger.Debug("Click Ended");
            var graphic = (ISprite)sender;
            graphic.PressEnded -= ball_PressEnded;
        }

        void ball_PressBegan(object sender, PressEventArgs e)
        {
            if (_automation.Verbose) _logger.Debug("Click Began");
            var graphic = (ISprite)sender;
            graphic.PressBegan -= ball_PressBegan;
        }

        /// <summary>
        /// Fills Flow with the "state.0" keys a run must visit; string.Format("{0}.0", 3) gives
        /// "3.0". TestMode matches at most one block. None mode adds only 1, 2 and 6 here and
        /// relies on 2.3 and 2.4 to add 3.0, 4.0 and 5.0 for each answer.
        /// </summary>
        private void SetFlow()
        {
            if (_automation.TestMode == TestModes.AllCorrect)
            {
                _automation.Flow.Add(string.Format("{0}.0", 1), false);
                _automation.Flow.Add(string.Format("{0}.0", 2), false);
                _automation.Flow.Add(string.Format("{0}.0", 3), false);
                _automation.Flow.Add(string.Format("{0}.0", 6), false);
            }
            if (_automation.TestMode == TestModes.AllIncorrect)
            {
                _automation.Flow.Add(string.Format("{0}.0", 1), false);
                _automation.Flow.Add(string.Format("{0}.0", 2), false);
                _automation.Flow.Add(string.Format("{0}.0", 4), false);
                _automation.Flow.Add(string.Format("{0}.0", 5), false);
                _automation.Flow.Add(string.Format("{0}.0", 6), false);
            }
            if (_automation.TestMode == TestModes.None)
            {
                _automation.Flow.Add(string.Format("{0}.0", 1), false);
                _automation.Flow.Add(string.Format("{0}.0", 2), false);
                _automation.Flow.Add(string.Format("{0}.0", 6), false);
            }
        }
    }
}
