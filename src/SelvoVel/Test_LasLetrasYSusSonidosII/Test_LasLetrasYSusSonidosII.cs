/*
 * Drives the activity under automation by subclassing it: each [State(n)] method first runs the
 * activity's own step for that state, then reads StateManager.Interaction and gives the input that
 * interaction waits for, such as clicking a letter, walking the stroke paths in Arrow.LastPathRan,
 * or pressing the replay and move-on buttons. State 5 fills a queue of letter buttons for the
 * current test mode, and states 5, 31 and 32 drain it through SelectLetter, which records whether
 * each clicked letter was correct. Results build up in _passed. Any exception or trace error posts
 * a failing result and sets _letsGo, and every state method starts by calling CheckLetsGo. State
 * 31 checks the click count and posts the flow-checked result a single time, guarded by posted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.LasLetrasYSusSonidosII;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Static;
using UnityEngine;
using ValneRex.Sprites;
using Lanvania.Automation;
using ValneRex.Framework;
using ValneRex.Manager;

namespace SelvoVel.Test_LasLetrasYSusSonidosII
{
    /// <summary>
    /// The attributes list the test modes this class can run in. The class inherits the activity so
    /// that the state methods below can call the activity's own per-state methods
    /// (EspanolInitialize and the rest) before adding automated input.
    /// </summary>
    [AutomationActivityTest()]
    [AutomationMode(TestModes.NormalUse, Language.Spanish, true)]
    [AutomationMode(TestModes.TestIncorrect, Language.Spanish, true)]
    [AutomationMode(TestModes.TestPath, 1, true)]
    [AutomationMode(TestModes.TestTracePath, 1, true)]
    [AutomationMode(TestModes.TestCorrect, false)]
    public class Test_LasLetrasYSusSonidosII : LasLetrasYSusSonidosII.LasLetrasYSusSonidosII
    {
        #region Private
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Cursor position for the current stroke; WalkPath takes it by ref and moves it along the
        /// path on each call, and it is reset to the letter location plus a path's StartPoint
        /// before each path.
        /// </summary>
        private Point startingPoint;
        /// <summary>
        /// Starts at -1 and is overwritten from StateManager.Interaction at the top of every state
        /// call, so it only mirrors the interaction being handled in that call.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Running result. It only ever moves from true to false here (count mismatches, wrong
        /// letter kind, trace errors) and is passed through VerifyFlowAtEnd before the final post.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Set after any failure. Once true, CheckLetsGo calls LetsGo at the start of every later
        /// state call, and states 1, 5, 31 and 32 skip their own work.
        /// </summary>
        private bool _letsGo = false;
        /// <summary>
        /// True from the press at a stroke's start point (interaction 9) until the release at
        /// interaction 10. While true, interaction -1 walks the path and interaction 9 does not
        /// press again.
        /// </summary>
        private bool startDraw = false;
        /// <summary>
        /// Set from the "correct" var of the last letter SelectLetter clicked. States 31 and 32
        /// read it at their interaction 0 to check that the activity's outcome matches the letter
        /// the test chose.
        /// </summary>
        private bool PressedCorrectLetter = true;
        /// <summary>
        /// Counts every letter dequeued by SelectLetter. State 31 compares it to 2 or 6 depending
        /// on the mode.
        /// </summary>
        private int TotalClickCount = 0;
        /// <summary>
        /// Letter buttons to click, in order. In the incorrect modes, wrong letters are queued
        /// ahead of right ones, so wrong answers are tried first.
        /// </summary>
        private Queue<IGraphic> _lettersToClick = new Queue<IGraphic>();
        /// <summary>
        /// Guards the final post in State31. After it is set, interaction 5 of state 31 only calls
        /// AutomationLetsGo.
        /// </summary>
        private bool posted = false;
        /// <summary>
        /// Number of replays taken on datasets divisible by 3. Once it reaches 1, every later
        /// interaction 14 on such a dataset moves on instead.
        /// </summary>
        private int draws = 0;
        /// <summary>
        /// Index into Arrow.LastPathRan for the stroke being walked. Case 8 resets it to 0 and a
        /// finished WalkPath advances it.
        /// </summary>
        private int currentPath = 0;
        const float SPEED = 10f;
        /// <summary>
        /// Builds the flow keys: state 31 becomes "31.0", matching the keys registered in the
        /// constructor and the "32.0" key added in State5.
        /// </summary>
        private const string _format = "{0}.0";
        #endregion
        #region Public
        #endregion
        #region Constructors
        public Test_LasLetrasYSusSonidosII(ActivityDependencies dependencies, IAutomation auto)
            : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            // The automation must be set up before Flow is used below.
            _automation.SetupAutomation(this, true);
            // Registers one flow key per expected state, each starting false. State 32 is left out
            // here and is added only in the modes that click wrong letters, since the other modes
            // never reach it.
            _automation.Flow.Add(string.Format(_format, 1), false);
            _automation.Flow.Add(string.Format(_format, 2), false);
            _automation.Flow.Add(string.Format(_format, 3), false);
            _automation.Flow.Add(string.Format(_format, 4), false);
            _automation.Flow.Add(string.Format(_format, 5), false);
            _automation.Flow.Add(string.Format(_format, 31), false);
            _logger.Info($"             @@@@@@@@@@@@@@@  Language = ({Student.L1}), TestMode = ({_automation.TestMode})  @@@@@@@@@@@@@@");
        }
        #endregion
        #region Automation Test States
        [State(1)]
        public void Initialize()
        {
            // Runs before the _letsGo check, so after a failure LetsGo is still called on every
            // frame of this state.
            CheckLetsGo();
            if (!_letsGo)
            {
                try
                {
                    // Captured before the activity step runs, so the switch below acts on the
                    // interaction that was current when this call began, even if the step moves it
                    // on.
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        // A product exception is caught separately so it is logged as a product
                        // failure. The interaction switch below still runs in the same call.
                        EspanolInitialize();
                    }
                    catch (Exception t)
                    {
                        _logger.Error($"Test FAILED in State:Interaction {StateManager.State}:{StateManager.Interaction} due to Product exception : {t.Message}");
                        _logger.Error(t.StackTrace);
                        _automation.PostFinalResult(false);
                        _letsGo = true;
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            // Interaction 0 is the first call for a state, so each state reports
                            // its arrival to the flow tracker here.
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            //For Automation Testing purposes do not have the UtilBar visible after initialization
                            var utilBarShowing = UtilBar.IsShowing;
                            // IsShowing is nullable; the bar is disabled only when it is known to
                            // be showing.
                            if (utilBarShowing != null && utilBarShowing.Value)
                            {
                                _logger.Info("**** DEBUG **** -- Disable the UtilBar!");
                                UtilBar.Disable();
                            }
                            break;
                        case 21:
                            // This state is called repeatedly while interaction 21 lasts. The
                            // IsProcessingClick check keeps a new click from starting while one is
                            // still in progress.
                            if (!_automation.Controller.IsProcessingClick)
                                ClickSprite(GLetter);
                            break;
                    }
                }
                catch (Exception exception)
                {
                    // Errors in the test script itself, as opposed to the product, land here. They
                    // also fail the run and stop further driving through _letsGo.
                    _logger.Error($"Script error in State: {StateManager.State} Interaction: {StateManager.Interaction} Automation State {_automation.State} : {exception.Message}");
                    _logger.Error(exception.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }
            }
        }

        [State(2)]
        public void State2()
        {
            // Unlike states 1, 5, 31 and 32, this method has no _letsGo guard, so after a failure
            // it still calls the product step and handles interactions.
            CheckLetsGo();
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    EspanolIntroduceLetter();
                }
                catch (Exception t)
                {
                    _logger.Error($"Test FAILED in State:Interaction {StateManager.State}:{StateManager.Interaction} due to Product exception : {t.Message}");
                    _logger.Error(t.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                }
            }
            catch (Exception exception)
            {
                _logger.Error($"Script error in State: {StateManager.State} Interaction: {StateManager.Interaction} Automation State {_automation.State} : {exception.Message}");
                _logger.Error(exception.StackTrace);
                _automation.PostFinalResult(false);
                _letsGo = true;
            }
        }

        [State(3)]
        public void State3()
        {
            CheckLetsGo();
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    EspanolTraceLetter();
                }
                catch (Exception t)
                {
                    _logger.Error($"Test FAILED in State:Interaction {StateManager.State}:{StateManager.Interaction} due to Product exception : {t.Message}");
                    _logger.Error(t.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }

                switch (_currentInteraction)
                {
                    case -1:
                        if (startDraw)
                        {
                            // Walks one stroke per call until all paths in LastPathRan are done.
                            // Example: with 3 paths, currentPath goes 0, 1, 2; after the third
                            // WalkPath returns true it becomes 3 and this check stops further
                            // walking.
                            if (Arrow.LastPathRan.Count() > currentPath)
                            {
                                // WalkPath returns true once the cursor reaches the end of the
                                // given path, moving startingPoint by ref as it goes.
                                if (_automation.Controller.WalkPath(ref startingPoint, GLetter, Arrow.LastPathRan[currentPath], 30f, true))
                                {
                                    currentPath++;
                                    // The next path is prepared, and its start point becomes the
                                    // new cursor position, only if one remains; without this check
                                    // the index would run past the array.
                                    if (currentPath < Arrow.LastPathRan.Length)
                                    {
                                        _automation.Controller.PreparePath(Arrow.LastPathRan[currentPath]);
                                        startingPoint = GLetter.Location + Arrow.LastPathRan[currentPath].StartPoint;
                                    }
                                }
                            }
                        }
                        break;
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Any drawing error during this letter fails the test and triggers LetsGo
                        // on the next state call. The handler is added at interaction 0 of state
                        // 3.
                        DrawingArea.DrawingError += (sender, args) =>
                        {
                            _logger.Error("Letter Trace Failed");
                            _passed = false; _letsGo = true;
                        };
                        // Letters 25 units wide or narrower get a finer drawing area so that the
                        // traced points still register on the shape.
                        if (GLetter.Width <= 25)
                            //increase the sample points to 2048 if the letter is too small
                            DrawingArea.PrepareForDrawing(2048, 2048);
                        break;
                    case 8:
                        // Starts again at the first stroke. This assumes LastPathRan holds at
                        // least one path, because index 0 is read right away.
                        currentPath = 0;
                        startingPoint = GLetter.Location + Arrow.LastPathRan[currentPath].StartPoint;
                        _automation.Controller.PreparePath(Arrow.LastPathRan[currentPath]);
                        break;
                    case 9:
                        // The guard keeps repeated calls during interaction 9 from pressing again.
                        // The press is made at the first path's start point, and interaction -1
                        // then walks with the button held.
                        if (!startDraw)
                        {
                            startDraw = true;
                            _automation.Controller.ClickOnPoint(GLetter.Location + Arrow.LastPathRan[currentPath].StartPoint); //Start Line
                        }
                        break;
                    case 10:
                        // The stroke's press was made on a point, with no sprite to end it, so
                        // the release ends the click (processClicks, true unless named false).
                        _automation.Controller.ReleaseMouseButton(0, true);
                        startDraw = false;
                        break;
                    case 14:
                        // Picks between replay and moving on. Example: DataSet 3 with draws 0
                        // plays again and sets draws to 1, and the next interaction 14 moves on.
                        // DataSet 4 always plays again.
                        if (DataSet % 3 == 0)
                        {
                            if (draws == 0)
                            {
                                draws++;
                                OnPlayAgainButton();
                            }
                            else
                            {
                                OnMoveOnButton();
                            }
                        }
                        else
                        {
                            OnPlayAgainButton();
                        }
                        break;
                    case 11:
                        break;
                    case 12:
                        break;
                    case 13:
                        break;
                }
            }
            catch (Exception exception)
            {
                _logger.Error($"Script error in State: {StateManager.State} Interaction: {StateManager.Interaction} Automation State {_automation.State} : {exception.Message}");
                _logger.Error(exception.StackTrace);
                _automation.PostFinalResult(false);
                _letsGo = true;
            }
        }

        [State(4)]
        public void State4()
        {
            CheckLetsGo();
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    EspanolSelectFirstLetterOfWord();
                }
                catch (Exception t)
                {
                    _logger.Error($"Test FAILED in State:Interaction {StateManager.State}:{StateManager.Interaction} due to Product exception : {t.Message}");
                    _logger.Error(t.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }
                // Interaction 8 is where the first letter of the word is selected; the click is
                // only started when no other click is in progress.
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case 8:
                        if (!_automation.Controller.IsProcessingClick)
                            ClickSprite(GFirstLetter4);
                        break;
                }
            }
            catch (Exception exception)
            {
                _logger.Error($"Script error in State: {StateManager.State} Interaction: {StateManager.Interaction} Automation State {_automation.State} : {exception.Message}");
                _logger.Error(exception.StackTrace);
                _automation.PostFinalResult(false);
                _letsGo = true;
            }
        }

        [State(5)]
        public void State5()
        {
            CheckLetsGo();
            if (!_letsGo)
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        Practice();
                    }
                    catch (Exception t)
                    {
                        _logger.Error($"Test FAILED in State:Interaction {StateManager.State}:{StateManager.Interaction} due to Product exception : {t.Message}");
                        _logger.Error(t.StackTrace);
                        _automation.PostFinalResult(false);
                        _letsGo = true;
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 4:
                            // Correct-answer modes queue only the right letters, so each click
                            // should be counted as correct.
                            if (_automation.TestMode == TestModes.NormalUse ||
                                _automation.TestMode == TestModes.TestPath ||
                                _automation.TestMode == TestModes.TestCorrect)
                            {

                                GButtons.Where(x => (bool)x.Vars["correct"]).ToList().ForEach(_lettersToClick.Enqueue);
                            }
                            else if (_automation.TestMode == TestModes.TestIncorrect ||
                                _automation.TestMode == TestModes.TestTracePath)
                            {
                                // The incorrect modes will reach state 32, so its flow key is
                                // added here once, and the ContainsKey check stops a second Add if
                                // this interaction runs again.
                                if (!_automation.Flow.ContainsKey(string.Format(_format, 32)))
                                    _automation.Flow.Add(string.Format(_format, 32), false);
                                // Wrong letters are queued first and right letters after them, so
                                // the activity sees the wrong answers before the right ones.
                                GButtons.Where(x => !(bool)x.Vars["correct"]).ToList().ForEach(_lettersToClick.Enqueue);
                                GButtons.Where(x => (bool)x.Vars["correct"]).ToList().ForEach(_lettersToClick.Enqueue);
                            }
                            break;
                        case 5:
                            // While a click is still in progress, the button is released if it is
                            // still down. Only when no click is in progress is the next queued
                            // letter clicked.
                            if (_automation.Controller.IsProcessingClick)
                            {
                                if (_automation.Controller.IsMouseButtonPressed())
                                    _automation.Controller.ReleaseMouseButton(0, false);
                            }
                            else
                            {
                                SelectLetter();
                            }
                            break;
                    }
                }
                catch (Exception exception)
                {
                    _logger.Error($"Script error in State: {StateManager.State} Interaction: {StateManager.Interaction} Automation State {_automation.State} : {exception.Message}");
                    _logger.Error(exception.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }
            }
        }

        [State(31)]
        public void State31()
        {
            CheckLetsGo();
            if (!_letsGo)
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        Correct();
                    }
                    catch (Exception t)
                    {
                        _logger.Error($"Test FAILED in State:Interaction {StateManager.State}:{StateManager.Interaction} due to Product exception : {t.Message}");
                        _logger.Error(t.StackTrace);
                        _automation.PostFinalResult(false);
                        _letsGo = true;
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Reaching the correct-answer state after a wrong letter was clicked
                            // means the activity's verdict does not match the letter the test
                            // chose.
                            if (!PressedCorrectLetter)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - Correct Letter was expected to be pressed and wasn't.");
                                _passed = false;
                            }
                            break;
                        case 5:
                            if (!posted)
                            {
                                if (_automation.Controller.IsProcessingClick)
                                {
                                    if (_automation.Controller.IsMouseButtonPressed())
                                        _automation.Controller.ReleaseMouseButton(0, false);
                                }
                                else if (CorrectClicks != 2)
                                {
                                    SelectLetter();//Uses _lettersToClick
                                }
                                else
                                {
                                    if (!posted)
                                    {
                                        // Expected totals by mode: the correct-only modes should
                                        // need just the 2 queued correct letters, and the
                                        // incorrect modes should have dequeued 6 letters by the
                                        // time CorrectClicks reaches 2.
                                        if (_automation.TestMode == TestModes.NormalUse ||
                                            _automation.TestMode == TestModes.TestPath ||
                                            _automation.TestMode == TestModes.TestCorrect)
                                        {
                                            if (TotalClickCount != 2)
                                            {
                                                _logger.Error($"**AUTOMATION TEST FAILED** - TotalClickCount for Even dataset, should have been 2, but was ({TotalClickCount})");
                                                _passed = false;
                                            }
                                        }
                                        else if (_automation.TestMode == TestModes.TestIncorrect ||
                                                 _automation.TestMode == TestModes.TestTracePath)
                                        {
                                            if (TotalClickCount != 6)
                                            {
                                                _logger.Error($"**AUTOMATION TEST FAILED** - TotalClickCount for Even dataset, should have been 6, but was ({TotalClickCount})");
                                                _passed = false;
                                            }
                                        }
                                    }
                                }
                                // This runs whenever CorrectClicks is 2, including a pass where a
                                // click was still in progress and the count check above was
                                // skipped. posted makes sure the result is sent only once.
                                if (CorrectClicks == 2)
                                {
                                    if (!posted)
                                    {
                                        // The flow check is folded into the result before posting,
                                        // so a state that was never reached can still fail the
                                        // run.
                                        _passed = _automation.VerifyFlowAtEnd(_passed);
                                        _automation.PostFinalResult(_passed);
                                        posted = true;
                                    }
                                }
                            }
                            else
                            {
                                // After the result is posted, later calls at this interaction hand
                                // control back through AutomationLetsGo.
                                _automation.AutomationLetsGo(this);
                            }
                            break;
                    }
                }
                catch (Exception exception)
                {
                    _logger.Error($"Script error in State: {StateManager.State} Interaction: {StateManager.Interaction} Automation State {_automation.State} : {exception.Message}");
                    _logger.Error(exception.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }
            }
        }

        [State(32)]
        public void State32()
        {
            CheckLetsGo();
            if (!_letsGo)
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        Incorrect();
                    }
                    catch (Exception t)
                    {
                        _logger.Error($"Test FAILED in State:Interaction {StateManager.State}:{StateManager.Interaction} due to Product exception : {t.Message}");
                        _logger.Error(t.StackTrace);
                        _automation.PostFinalResult(false);
                        _letsGo = true;
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // In state 32 the last clicked letter should have been a wrong one, so
                            // a correct press here is a failure.
                            if (PressedCorrectLetter)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - InCorrect Letter was expected to be pressed and wasn't.");
                                _passed = false;
                            }
                            break;
                        case 5:
                        // Both interactions share the same release-or-click handling, draining the
                        // queue so that the wrong letters are followed by the right ones.
                        case 6:
                            if (_automation.Controller.IsProcessingClick)
                            {
                                if (_automation.Controller.IsMouseButtonPressed())
                                    _automation.Controller.ReleaseMouseButton(0, false);
                            }
                            else
                            {
                                SelectLetter();//Uses _lettersToClick
                            }
                            break;
                    }
                }
                catch (Exception exception)
                {
                    _logger.Error($"Script error in State: {StateManager.State} Interaction: {StateManager.Interaction} Automation State {_automation.State} : {exception.Message}");
                    _logger.Error(exception.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }
            }
        }
        #endregion

        #region Helper Functions
        /// <summary>
        /// Hooks the three press handlers before clicking, so that the button is released as soon
        /// as the sprite reports its press began and the handlers then remove themselves. The click
        /// targets the sprite's center, or not if center is false, uses button 0 with no offset,
        /// and allows up to 10 find steps.
        /// </summary>
        private Point ClickSprite(ISprite sprite, bool center = true)
        {
            sprite.PressBegan += Test_LetterShapesAndSounds_PressBegan;
            sprite.Pressed += sprite_Pressed;
            sprite.PressEnded += Test_LetterShapesAndSounds_PressEnded;
            return _automation.Controller.ClickOnSprite(sprite, findCenter: center, buttonid: 0, xoffset: 0, yoffset: 0, maxFindSteps: 10);
        }

        /// <summary>
        /// Same handler wiring as ClickSprite, but presses at a fixed point. The handlers are
        /// hooked only when a sprite is given.
        /// </summary>
        private void ClickToDraw(Point p, ISprite sprite = null)
        {
            if (sprite != null)
            {
                sprite.PressBegan += Test_LetterShapesAndSounds_PressBegan;
                sprite.Pressed += sprite_Pressed;
                sprite.PressEnded += Test_LetterShapesAndSounds_PressEnded;
            }
            _automation.Controller.ClickOnPoint(p, sprite);
        }

        /// <summary>
        /// Only removes itself, so that each click leaves no Pressed handler behind.
        /// </summary>
        private void sprite_Pressed(object sender, PressEventArgs e)
        {
            (sender as ISprite).Pressed -= sprite_Pressed;
        }

        private void Test_LetterShapesAndSounds_PressBegan(object sender, PressEventArgs e)
        {
            (sender as ISprite).PressBegan -= Test_LetterShapesAndSounds_PressBegan;
            // Releases button 0 with false, unlike the point-stroke release in State3 that passes
            // true; here the press is on a sprite.
            _automation.Controller.ReleaseMouseButton(0, false);
        }

        private void Test_LetterShapesAndSounds_PressEnded(object sender, PressEventArgs e)
        {
            // Removes all three handlers from the sprite, covering any that did not already remove
            // themselves, so repeated ClickSprite calls on the same sprite do not stack handlers.
            var sprite = (ISprite)sender;
            sprite.PressBegan -= Test_LetterShapesAndSounds_PressBegan;
            sprite.Pressed -= sprite_Pressed;
            sprite.PressEnded -= Test_LetterShapesAndSounds_PressEnded;
        }

        public void CheckLetsGo()
        {
            // Called first in every state method, so once _letsGo is set, LetsGo runs on each
            // later call whatever the state.
            if (_letsGo)
                LetsGo();
        }

        public void SelectLetter()
        {
            // Dequeue throws on an empty queue. The exception is caught by the calling state's
            // outer catch, which fails the run.
            var letterToPress = _lettersToClick.Dequeue();
            // Unboxes the button's "correct" var before the click so that states 31 and 32 can
            // later check the activity's verdict against it.
            PressedCorrectLetter = (bool)letterToPress.Vars["correct"];
            TotalClickCount++;
            ClickSprite(letterToPress);
        }
        #endregion
    }
}
