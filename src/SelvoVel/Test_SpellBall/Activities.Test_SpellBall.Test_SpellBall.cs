/*
 * Drives the SpellBall activity through its states automatically and checks that the game answers
 * a correct or a wrong spelling with the right animation. Each state method runs the base game
 * step first, logging any exception from it as an activity error. It then acts on the current
 * interaction number, and any exception from its own steps is logged as an automation error. The
 * constructor registers the expected sequence of states for the test mode. ShowLetters clicks
 * letter balls one at a time, Swoosh and Miss check which outcome was reached, and
 * ActivityComplete posts the final pass or fail through IAutomation.
 */
using System;

using SelvoVel.SpellBall;


using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;

using Lanvania.Automation;

namespace SelvoVel.Test_SpellBall {
    /// <summary>
    /// Test_SpellBall
    /// </summary>
    [AutomationActivityTestAttribute]
    [AutomationMode(TestModes.Verify, true)]//extra automation flows
    [AutomationMode(TestModes.Automation, true)]//normal automation
    public class Test_SpellBall : SpellBall.SpellBall {

        /// <summary>
        /// Milliseconds that must pass since the last ClickOnBall before another tutorial or letter
        /// click is tried; the checks compare it with the TotalMilliseconds of _dateTime.Now minus
        /// _clicked.
        /// </summary>
        private const int MinWaitTime = 200;
        /// <summary>
        /// Overall test result. It starts true, can only be set false by Swoosh or Miss, and is
        /// passed through VerifyFlowAtEnd and PostFinalResult in ActivityComplete.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Copy of StateManager.Interaction taken at the start of each state method, after any
        /// CheckToEndActivity check, so the switch acts on the interaction of that call.
        /// </summary>
        private int _currentInteraction;
        /// <summary>
        /// Holds "correct" or "incorrect", set by the last ball picked in ShowLetters and compared
        /// by Swoosh and Miss to decide pass or fail.
        /// </summary>
        private string _spell;
        /// <summary>
        /// Running sum of the local points from each ShowLetters click pass.
        /// </summary>
        private int _automationScore;
        /// <summary>
        /// Chooses which balls ShowLetters clicks. It is true in Verify mode, so balls match the
        /// word, and false in Automation mode, so balls do not match.
        /// </summary>
        private bool _correctSpelling = true;
        
        //created to know when the audio for each letter finished
        private bool _audioPlaying;
        /// <summary>
        /// Guards the one-time subscription to every word's Stopped event, so handlers are not
        /// added again on later words.
        /// </summary>
        private bool _audioSetup;
        /// <summary>
        /// Entries are cleared at interaction 0 of ShowLetters and indexed by each ball's "index"
        /// variable, so one ball is never picked twice for the same word.
        /// </summary>
        private readonly bool[] _used = new bool[8];// this bools array are for 8 ball in each word the max has 6 letters, +2 in case we started to miss
        /// <summary>
        /// Position in CurrentWord of the next letter to click. It rises only after a successful
        /// click and is reset to 0 in Swoosh and Miss.
        /// </summary>
        private int _letterindex;
       
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Set once the ActivityComplete result steps have all run; after that ActivityComplete
        /// only calls AutomationLetsGo.
        /// </summary>
        private bool _posted;

        /// <summary>
        /// Time of the last ClickOnBall. It starts at construction time, so the first click also
        /// waits MinWaitTime.
        /// </summary>
        private DateTime _clicked;
        private readonly IDateTime _dateTime;

        /// <summary>
        /// SetFlow must run after SetupAutomation, since it reads _automation.TestMode and adds to
        /// _automation.Flow.
        /// </summary>
        public Test_SpellBall(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime)
            : base(dependencies) {
                _automation = auto;
                _logger = dependencies.Logger;
                // initialize automation
                _automation.SetupAutomation(this, true);
                _dateTime = dateTime;
                _clicked = dateTime.Now;
                SetFlow();
        }

        /// <summary>
        /// Attaches one-shot press handlers that only log, stamps the click time used by the
        /// MinWaitTime throttle, then asks the automation controller to click the sprite.
        /// </summary>
        private void ClickOnBall(ISprite ball) {
            ball.PressBegan += ball_PressBegan;
            ball.PressEnded += ball_PressEnded;
            _clicked = _dateTime.Now;
            _automation.Controller.ClickOnSprite(ball);
        }

        /// <summary>
        /// Logs the end of the press when verbose, then detaches itself so each ClickOnBall
        /// produces at most one log line per press.
        /// </summary>
        private void ball_PressEnded(object sender, PressEventArgs e) {
            if (_automation.Verbose) _logger.Debug("Click Ended");
            var ball = (ISprite) sender;
            ball.PressEnded -= ball_PressEnded;
        }

        /// <summary>
        /// Same one-shot pattern as ball_PressEnded, for the start of the press.
        /// </summary>
        private void ball_PressBegan(object sender, PressEventArgs e) {
            if (_automation.Verbose) _logger.Debug("Click Began");
            var ball = (ISprite) sender;
            ball.PressBegan -= ball_PressBegan;
           
        }
        
        /// <summary>
        /// Has no automation actions of its own; EmptyAutomationState receives the base step plus
        /// the current state and interaction.
        /// </summary>
        [State(1)]
        public void Intro() {
            _automation.EmptyAutomationState(
                delegate {
                    base.Intro();
                }, StateManager.State, StateManager.Interaction);
        }
       
        /// <summary>
        /// First tutorial step when DataSet is 1, per SetFlow. At interaction 6 it moves the mouse
        /// to the tutorial ball and clicks it.
        /// </summary>
        [State(2)]
        public void State2() {
            if (_automation.CheckToEndActivity()) {
                LetsGo();
            }
            else {
                // The outer try catches failures in the automation steps, and the inner try keeps
                // a failing base.State2 from skipping them.
                try {
                    _currentInteraction = StateManager.Interaction;
                    try {
                        base.State2();
   
                    }
                    catch (Exception ex) {
                        _automation.LogActivityError(ex, StateManager.State,
                                                     StateManager.Interaction);
                    }
                    // Interaction 0 is reported to VerifyFlow, which is how each visited state is
                    // checked against the Flow list built in SetFlow.
                    switch (_currentInteraction) {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 6:
                            // Throttle: if less than 200 ms has passed since the last click,
                            // nothing happens on this call and the step is retried on a later call
                            // while the interaction stays at 6.
                            if ((_dateTime.Now - _clicked).TotalMilliseconds < MinWaitTime) break;
                            _logger.Info("Tutorial: Press D");
                            _automation.Controller.SetMousePosition(_automation.Controller.GetCenterPoint(TutorialBallToClick, 0, 0));
                            // While a click is still being processed, the button is released
                            // instead of a new click being started, so one press finishes before
                            // the next begins.
                            if (!_automation.Controller.IsProcessingClick) {
                                ClickOnBall(TutorialBallToClick);
                            }
                            else {
                                _automation.Controller.ReleaseMouseButton(0, true);
                            }
                            break;
                        }
                }
                catch (Exception ex) {
                    _automation.LogAutomationError(ex, StateManager.State,
                                                   StateManager.Interaction);
                }
            }
        }


        /// <summary>
        /// Second tutorial step; same pattern as State2, but the tutorial click happens at
        /// interaction 1.
        /// </summary>
        [State(3)]
        public void State3() {
            if (_automation.CheckToEndActivity()) {
                LetsGo();
            }
            else {
                try {
                    _currentInteraction = StateManager.Interaction;
                    try {
                        base.State3();
                    }
                    catch (Exception ex) {
                        _automation.LogActivityError(ex, StateManager.State,
                                                     StateManager.Interaction);
                    }
                    switch (_currentInteraction) {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 1:
                            if ((_dateTime.Now - _clicked).TotalMilliseconds < MinWaitTime) break;
                            _logger.Info("Tutorial: Press A");
                            _automation.Controller.SetMousePosition(_automation.Controller.GetCenterPoint(TutorialBallToClick, 0, 0));
                            if (!_automation.Controller.IsProcessingClick) {
                                ClickOnBall(TutorialBallToClick);
                            }
                            else {
                                _automation.Controller.ReleaseMouseButton(0, true);
                            }
                            break;
                    }
                }
                catch (Exception ex) {
                    _automation.LogAutomationError(ex, StateManager.State,
                                                   StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Third tutorial step, identical in shape to State3 with a different log message.
        /// </summary>
        [State(4)]
        public void State4() {
            if (_automation.CheckToEndActivity()) {
                LetsGo();
            }
            else {
                try {
                    _currentInteraction = StateManager.Interaction;
                    try {
                        base.State4();
                    }
                    catch (Exception ex) {
                        _automation.LogActivityError(ex, StateManager.State,
                                                     StateManager.Interaction);
                    }
                    switch (_currentInteraction) {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 1:
                            if ((_dateTime.Now - _clicked).TotalMilliseconds < MinWaitTime) break;
                            _logger.Info("Tutorial: Press D");
                            _automation.Controller.SetMousePosition(_automation.Controller.GetCenterPoint(TutorialBallToClick, 0, 0));
                            if (!_automation.Controller.IsProcessingClick) {
                                ClickOnBall(TutorialBallToClick);
                            }
                            else {
                                _automation.Controller.ReleaseMouseButton(0, true);
                            }
                            break;
                    }
                }
                catch (Exception ex) {
                    _automation.LogAutomationError(ex, StateManager.State,
                                                   StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Closing tutorial state, run through EmptyAutomationState with no clicks of its own.
        /// </summary>
        [State(5)]
        public void State5() {
            _automation.EmptyAutomationState(
                delegate {
                    base.State5();
                }, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Main spelling step. Interaction 0 resets per-word state and picks correct or wrong
        /// spelling by test mode, interaction 4 hooks word audio, and interaction 6 clicks one ball
        /// per call until the game leaves the state.
        /// </summary>
        [State(6)]
        public void ShowLetters() {
            if (_automation.CheckToEndActivity()) {
                LetsGo();
            }
            else {
                try {
                    // Local points start at 0 on every call, so _automationScore grows by at most
                    // the points of one ball per call.
                    int points = 0;
                    _currentInteraction = StateManager.Interaction;
                    try {
                        base.ShowLetters();
                    }
                    catch (Exception ex) {
                        _automation.LogActivityError(ex, StateManager.State,
                                                     StateManager.Interaction);
                    }
                    switch (_currentInteraction) {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Marks audio as playing until a word's Stopped event fires, so
                            // interaction 6 does not click while letter audio is still playing.
                            _audioPlaying = true;
                            for (int i = 0; i < _used.Length; i++) {
                                _used [i] = false;
                            }
                        //do it incorrectly
                            if (_automation.TestMode == TestModes.Verify) {
                                _correctSpelling = true;
                                _logger.Info("Spell " + CurrentWord + " incorrect");
                            }
                            if (_automation.TestMode == TestModes.Automation) {
                                _correctSpelling = false;
                                _logger.Info("Spell " + CurrentWord + " incorrect");
                            }
                            break;
                        case 4:
                            // Subscribes word_Stopped on every entry of Words only the first time
                            // interaction 4 is reached.
                            if (!_audioSetup) {
                                foreach (var word in Words) {
                                    word.Stopped += word_Stopped;
                                }
                                _audioSetup = true;
                            }
                            break;
                        case 6:

                            // Interaction 6 runs again on later calls, so each early break just
                            // retries on the next call rather than skipping the click.
                            if (_audioPlaying) break;
                            if ((_dateTime.Now - _clicked).TotalMilliseconds < MinWaitTime) break;
                            // When no click is pending, at most one ball is clicked per call. Each
                            // branch breaks out of the ball loop after the first ball it picks.
                            if (!_automation.Controller.IsProcessingClick) {// stop this step if the click was being proccesed before this step
                                // The letter at _letterindex is compared case-insensitively with
                                // each ball's letter. For the word "cat" with _letterindex 1, the
                                // loop looks for an unused ball whose letter is "a" or "A".
                                char curr = CurrentWord [_letterindex];
                                foreach (IGraphic ball in Basketballs) {
                                    var index = (int) ball.Vars ["index"];
                                    string ballletter = BBalls [index].Letter;
                                    if (_correctSpelling) {
                                        // Correct path: the first unused ball whose letter equals
                                        // the current letter is chosen, which handles words with
                                        // repeated letters by skipping balls already used.
                                        if ((!_used [index]) && (ballletter.ToLower() == curr.ToString().ToLower())) {
                                            _spell = "correct";
                                            points = points + 2;// the points the words give is double word-lenght(CurrentWordLength)
                                            // The ball is marked used and points are added before
                                            // the hit test. If the test fails, _letterindex stays
                                            // the same and the next call looks for another ball
                                            // for the same letter.
                                            _used [index] = true;
                                            _automation.Controller.SetMousePosition(_automation.Controller.GetCenterPoint(ball));
                                            // Clicks only when the ball's own hit test accepts its
                                            // center point, and only then advances to the next
                                            // letter.
                                            if (ball.HitTest(_automation.Controller.GetCenterPoint(ball))) {
                                                ClickOnBall(ball);
                                                _letterindex++;
                                            }
                                            break;
                                        }
                                    }
                                    else {//the incorrect spelling
                                        // Wrong path: the first unused ball whose letter differs
                                        // from the current letter is chosen, so every click
                                        // misspells the word. With the word "cat", a ball showing
                                        // "a" or "t" can be picked for the letter "c".
                                        if ((!_used [index]) && (ballletter.ToLower() != curr.ToString().ToLower())) {
                                            _spell = "incorrect";
                                            _used [index] = true;
                                            _automation.Controller.SetMousePosition(_automation.Controller.GetCenterPoint(ball));
                                            if (ball.HitTest(_automation.Controller.GetCenterPoint(ball))) {
                                                ClickOnBall(ball);
                                                _letterindex++;
                                            }
                                            break;
                                        }
                                    }
                                }
                                // Adds this call's points, which are 0 or 2 here, to the running
                                // total.
                                _automationScore = _automationScore + points;
                            }
                            else {
                                // A click is still in progress, so the button is released here and
                                // the next call can start a new click.
                                _automation.Controller.ReleaseMouseButton(0, false);
                            }

                            break;
                        case 5:
                            break;
                    }
                }
                catch (Exception ex) {
                    _automation.LogAutomationError(ex, StateManager.State,
                                                   StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Clears _audioPlaying when any subscribed word's audio stops, letting ShowLetters
        /// interaction 6 start clicking.
        /// </summary>
        private void word_Stopped(object sender, AudioEventArgs e) {
            _audioPlaying = false;
        }

        /// <summary>
        /// Reached when the game accepts the spelling. At interaction 0 it passes only if
        /// ShowLetters last chose balls on the correct path.
        /// </summary>
        [State(7)]
        public void Swoosh() {
            if (_automation.CheckToEndActivity()) {
                LetsGo();
            }
            else {
                try {
                    _currentInteraction = StateManager.Interaction;
                    try {
                        base.Swoosh();
                    }
                    catch (Exception ex) {
                        _automation.LogActivityError(ex, StateManager.State,
                                                     StateManager.Interaction);
                    }
                    switch (_currentInteraction) {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // _spell holds the path of the last ball chosen, so a wrong-path word
                            // ending here sets _passed to false.
                            if (_spell != "correct") {
                                _logger.Error(
                                    "***FAILED**** \"correct\" word animation with an incorrect spelling " +
                                    CurrentWord + " vs " + SpelledWord);
                                _passed = false;
                            }
                            else {
                                _logger.Info(
                                    "***Pass**** \"correct\" word animation with a correct spelling " + CurrentWord +
                                    " == " + SpelledWord);
                            }
                            // Reset so the next word starts spelling from its first letter.
                            _letterindex = 0;
                            break;
                    }
                }
                catch (Exception ex) {
                    _automation.LogAutomationError(ex, StateManager.State,
                                                   StateManager.Interaction);
                }
            }
        }


        /// <summary>
        /// Mirror of Swoosh for a rejected spelling. It passes only if the last chosen ball came
        /// from the wrong path.
        /// </summary>
        [State(8)]
        public void Miss() {
            if (_automation.CheckToEndActivity()) {
                LetsGo();
            }
            else {
                try {
                    _currentInteraction = StateManager.Interaction;
                    try {
                        base.Miss();
                    }
                    catch (Exception ex) {
                        _automation.LogActivityError(ex, StateManager.State,
                                                     StateManager.Interaction);
                    }
                    switch (_currentInteraction) {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            if (_spell != "incorrect") {
                                _logger.Error(
                                    "***FAILED**** \"incorrect\" word animation with a correct spelling " +
                                    CurrentWord + " vs " + SpelledWord);
                                _passed = false;
                            }
                            else {
                                _logger.Info(
                                    "***Pass**** \"incorrect\" word animation with an incorrect spelling " +
                                    CurrentWord + " != " + SpelledWord);
                            }
                            // Reset here as well, since either Swoosh or Miss ends a word.
                            _letterindex = 0;
                            break;
                    }
                }
                catch (Exception ex) {
                    _automation.LogAutomationError(ex, StateManager.State,
                                                   StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// End-of-game state, run through EmptyAutomationState with no actions of its own.
        /// </summary>
        [State(9)]
        public void GameOver() {
            _automation.EmptyAutomationState(
                delegate {
                    base.GameOver();
                }, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// At interaction 2 it walks through the final-result steps, one per call, and then hands
        /// control back with AutomationLetsGo.
        /// </summary>
        [State(10)]
        public void ActivityComplete() {
            if (_automation.CheckToEndActivity()) {
                LetsGo();
            }
            else {
                try {
                    _currentInteraction = StateManager.Interaction;
                    try {
                        base.ActivityComplete();
                    }
                    catch (Exception ex) {
                        _automation.LogActivityError(ex, StateManager.State,
                                                     StateManager.Interaction);
                    }
                    switch (_currentInteraction) {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // _automation.State is used as a step counter, so each call does one step:
                        // 0 verifies the flow, 1 logs the result, 2 posts it, and 3 sets _posted.
                        // Reaching _posted takes four calls.
                        case 2:
                            if (!_posted) {
                                switch (_automation.State) {
                                    case 0:
                                        // VerifyFlowAtEnd takes the current result and returns the
                                        // value kept in _passed, which can change it before it is
                                        // logged and posted.
                                        _passed = _automation.VerifyFlowAtEnd(_passed);
                                        _automation.State = _automation.State + 1;
                                        break;

                                    case 1:
                                        _logger.Info("Final result: " + _passed + " TestMode: " +
                                                     _automation.TestMode + " Dataset: " + DataSet);
                                        _automation.State = _automation.State + 1;
                                        break;

                                    case 2:
                                        _automation.PostFinalResult(_passed);
                                        _automation.State = _automation.State + 1;
                                        break;
                                    case 3:
                                        _posted = true;
                                        break;
                                }
                            }
                            else {
                                // Every call after posting ends the activity through the
                                // automation layer.
                                _automation.AutomationLetsGo(this);
                            }

                            break;
                    }
                   
                }
                catch (Exception ex) {
                    _automation.LogAutomationError(ex, StateManager.State,
                                                   StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Registered only in the Automation flow, which also spells wrongly. It runs through
        /// EmptyAutomationState with no actions of its own.
        /// </summary>
        [State(12)] // automatically pick and click on correct ball
        public void StateForceCorrect() {
            _automation.EmptyAutomationState(
                delegate {
                    base.StateForceCorrect();
                }, StateManager.State, StateManager.Interaction);
        }
       #region page flow

        /// <summary>
        /// Fills _automation.Flow with "state.0" keys, all set to false, for the states each test
        /// mode expects to reach. Keys are only added for Verify and Automation modes.
        /// </summary>
        private void SetFlow() {
            if (_automation.TestMode == TestModes.Verify) {
                //first flow
                _automation.Flow.Add(string.Format("{0}.0", 1), false); // State1 - Tutorial
                // Tutorial states 2 to 5 are expected only when DataSet is 1; for other data sets
                // the flow goes from state 1 straight to 6.
                if (DataSet == 1) {
                    _automation.Flow.Add(string.Format("{0}.0", 2), false); // State2
                    _automation.Flow.Add(string.Format("{0}.0", 3), false); // State3
                    _automation.Flow.Add(string.Format("{0}.0", 4), false); // State4
                    _automation.Flow.Add(string.Format("{0}.0", 5), false); //State5
                }
                // After ShowLetters the Verify flow expects Swoosh (7) and never Miss (8),
                // matching the correct spelling chosen in ShowLetters.
                _automation.Flow.Add(string.Format("{0}.0", 6), false); //State6
                _automation.Flow.Add(string.Format("{0}.0", 7), false); // State7 * Swoosh - correct

                _automation.Flow.Add(string.Format("{0}.0", 9), false); // State9 - GameOver
                _automation.Flow.Add(string.Format("{0}.0", 10), false); // State10 - Activity Complete
               
            }
            if (_automation.TestMode == TestModes.Automation) {
                _automation.Flow.Add(string.Format("{0}.0", 1), false); // State1 - Tutorial
                if (DataSet == 1) {
                    _automation.Flow.Add(string.Format("{0}.0", 2), false); // State2
                    _automation.Flow.Add(string.Format("{0}.0", 3), false); // State3
                    _automation.Flow.Add(string.Format("{0}.0", 4), false); // State4
                    _automation.Flow.Add(string.Format("{0}.0", 5), false); //State5
                }
                // The Automation flow expects Miss (8) instead of Swoosh, matching the wrong
                // spelling, and also state 12.
                _automation.Flow.Add(string.Format("{0}.0", 6), false); //State6
                _automation.Flow.Add(string.Format("{0}.0", 8), false); //State8 * Miss - incorrect
                _automation.Flow.Add(string.Format("{0}.0", 9), false); // State9 - GameOver
                _automation.Flow.Add(string.Format("{0}.0", 10), false); // State10 - Activity Complete
                _automation.Flow.Add(string.Format("{0}.0", 12), false); // State12 - Force Correct Ball (StateForceCorrect)
            }
        }
        #endregion
        #region reward
        /// <summary>
        /// Reward screen state; after the base step it ends the activity through the automation
        /// layer when the interaction reaches 53.
        /// </summary>
        [State(-9999)]
        public void RewardScreenState() {
            if (_automation.CheckToEndActivity()) {
                LetsGo();
            }
            else {
                try {
                    _currentInteraction = StateManager.Interaction;
                    
                    try {
                        base.RewardScreenState();
                    }
                    catch (Exception ex) {
                        _automation.LogActivityError(ex, StateManager.State,
                                                     StateManager.Interaction);
                    }
                    switch (_currentInteraction) {
                        // Only interaction 53 triggers AutomationLetsGo; every other interaction
                        // just runs the base reward screen step.
                        case 53: 
                            _automation.AutomationLetsGo(this);
                            break;
                    }
                }
                catch (Exception ex) {
                    _automation.LogAutomationError(ex, StateManager.State,
                                                   StateManager.Interaction);
                }
            }
        }      
       #endregion
    }
}
