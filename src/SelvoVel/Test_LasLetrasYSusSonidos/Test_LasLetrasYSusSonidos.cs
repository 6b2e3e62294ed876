/*
 * Drives the letters-and-sounds activity automatically by subclassing it and adding test steps to
 * each of its state handlers. The busy-wait logic shows that each [State(n)] method is called
 * repeatedly while its state is active. Each handler records the current interaction, runs the
 * base activity's own step for that state, and then acts on specific interaction numbers:
 * verifying flow, clicking sprites, tracing the letter along arrow paths, or pressing queued
 * answer buttons. Any caught exception posts a false final result and sets _letsGo, which
 * CheckLetsGo turns into a LetsGo call at the start of later handler calls. State 5 fills the
 * click queue, States 31 and 32 use it up and check whether each click was correct, and State 31
 * ends by verifying the whole flow and posting the result.
 */
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Manager;
using ValneRex.Sprites;
using ValneRex.Static;
using UnityEngine;

using System.Collections.Generic;
using System.Linq;
using System;
using QuaviTix;
using Lanvania.Automation;
using SelvoVel.LasLetrasYSusSonidos;

namespace SelvoVel.Test_LasLetrasYSusSonidos
{
    /// <summary>
    /// The TestModes values named here are the ones the handlers below check to decide which
    /// buttons are queued and how many clicks State 31 expects.
    /// </summary>
    [AutomationMode(TestModes.AltMoveLetter, false), AutomationMode(TestModes.Default, Language.Spanish, true), AutomationActivityTest, AutomationMode(TestModes.AltLetters, Language.Spanish, true), AutomationMode(TestModes.AltNoLetter, 1, true), AutomationMode(TestModes.MoveLetter, 1, true)]
    public class Test_LasLetrasYSusSonidos : LasLetrasYSusSonidos.LasLetrasYSusSonidos
    {
        #region Fields

        /// <summary>
        /// Base speed for WalkPath while tracing; State 3 passes SPEED * 2, so each stroke is
        /// walked at 20.
        /// </summary>
        const float SPEED = 10;
        /// <summary>
        /// Each handler overwrites this from StateManager before its switch, so the -1 case in
        /// State 3 matches only when StateManager itself reports -1.
        /// </summary>
        private int _currentInteraction = -1;
        private readonly IAutomation _automation;
        private readonly ValneRex.Framework.ILogger _logger;
        /// <summary>
        /// Checks only ever set this to false; State 31 then replaces it with VerifyFlowAtEnd's
        /// return value and posts it as the final result.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Set after an exception or a trace error; from then on CheckLetsGo calls LetsGo on every
        /// handler call, and the handlers that test it skip all further automation.
        /// </summary>
        private bool _letsGo = false;
        /// <summary>
        /// Cursor position during tracing; WalkPath advances it through ref, and it is reset to the
        /// letter location plus the stroke's start offset whenever a new stroke begins.
        /// </summary>
        private Point startingPoint;
        /// <summary>
        /// True from the press at interaction 9 until the release at interaction 10; it stops the
        /// press from repeating and gates the path walk in the -1 case.
        /// </summary>
        private bool startDraw = false;
        /// <summary>
        /// Holds whether the most recently selected button was marked correct; States 31 and 32
        /// compare it with what each state expects. It starts true, so a State 31 check before any
        /// click passes.
        /// </summary>
        private bool PressedCorrectLetter = true;
        /// <summary>
        /// Incremented once per SelectLetter; State 31 compares it with 2 or 6, depending on test
        /// mode, after two correct clicks are recorded.
        /// </summary>
        private int TotalClickCount = 0;
        /// <summary>
        /// Buttons to press in order; filled at State 5 interaction 4 and drained one per
        /// SelectLetter call.
        /// </summary>
        private Queue<IGraphic> _lettersToClick = new Queue<IGraphic>();
        /// <summary>
        /// Set at the last step of State 31's posting sequence; after that, State 31 only calls
        /// AutomationLetsGo.
        /// </summary>
        private bool posted = false;
        /// <summary>
        /// Counts Play Again choices on even data sets; it is never reset, so only the first visit
        /// to interaction 14 on an even data set replays.
        /// </summary>
        private int draws = 0;
        /// <summary>
        /// Index into Arrow.LastPathRan of the stroke being traced.
        /// </summary>
        private int currentPath = 0;

        #endregion

        #region Constructor

        /// <summary>
        /// Attaches the automation to this activity, then registers every state the run is expected
        /// to reach as a flow key set to false. State 32 is added later only for modes that click
        /// wrong answers.
        /// </summary>
        public Test_LasLetrasYSusSonidos(ActivityDependencies dependencies, IAutomation auto)
            : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this);

            // Keys are the state number followed by ".0"; for example, 31 becomes "31.0".
            _automation.Flow.Add(string.Format("{0}.0", 1), false);
            _automation.Flow.Add(string.Format("{0}.0", 2), false);
            _automation.Flow.Add(string.Format("{0}.0", 3), false);
            _automation.Flow.Add(string.Format("{0}.0", 4), false);
            _automation.Flow.Add(string.Format("{0}.0", 5), false);
            _automation.Flow.Add(string.Format("{0}.0", 31), false);
            _logger.Info(string.Format("             @@@@@@@@@@@@@@@  Language = ({0}), TestMode = ({1})  @@@@@@@@@@@@@@", Student.L1, _automation.TestMode));
        }

        #endregion

        #region StateMethods

        /// <summary>
        /// Unlike States 2 to 4, this body is skipped entirely once _letsGo is set.
        /// </summary>
        [State(1)]
        public void Initialize()
        {
            CheckLetsGo();
            if (!_letsGo)
            {
                try
                {
                    // Read before the base step runs, so the switch acts on the interaction that
                    // was current on entry.
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        // Exceptions from the base activity step are logged as product failures,
                        // and the switch below still runs afterwards.
                        EspanolInitialize();
                    }
                    catch (System.Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
                        _logger.Error(e.StackTrace);
                        _automation.PostFinalResult(false);
                        _letsGo = true;
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State,_currentInteraction);
                            if (UtilBar.IsShowing == true)
                            {
                                _logger.Info("**** DEBUG **** -- Disable the UtilBar!");
                                UtilBar.Disable();
                            }
                            break;
                        case 21:
                            // Clicks GLetter only when no click is under way; the one-shot
                            // PressBegan handler attached by ClickSprite releases the button once
                            // the press registers.
                            if (!_automation.Controller.IsProcessingClick)
                                ClickSprite(GLetter);
                            break;
                    }
                }
                catch (System.Exception e)
                {
                    // Catches errors in the test's own steps; the format string prints the
                    // automation state as argument 3, after the message.
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }
            }
        }

        [State(2)]
        public void State2()
        {
            CheckLetsGo();
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    // Base step for state 2; only interaction 0 needs test action here.
                    EspanolIntroduceLetter();
                }
                catch (System.Exception e)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
                    _logger.Error(e.StackTrace);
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
            catch (System.Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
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
                catch (System.Exception e)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
                    _logger.Error(e.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }

                switch (_currentInteraction)
                {
                    case -1:
                        // Busy wait while start drawing (occurs on drawingactivated event)
                        if (startDraw)
                        {
                            // Busy-wait while path finishes
                            if (Arrow.LastPathRan.Count() > currentPath)
                            {
                                // Test if path is complete and move to the next path, if any
                                if (_automation.Controller.WalkPath(ref startingPoint, GLetter, Arrow.LastPathRan[currentPath], SPEED * 2, true))
                                {
                                    // WalkPath returned true, so this stroke is finished. With two
                                    // strokes, currentPath goes from 0 to 1 and the second stroke
                                    // is prepared; then it goes from 1 to 2, and the Count check
                                    // above stops any further walking.
                                    currentPath++;
                                    // check if we need to do the next path
                                    if (currentPath < Arrow.LastPathRan.Length)
                                    {
                                        _automation.Controller.PreparePath(Arrow.LastPathRan[currentPath]);
                                        // The stroke's StartPoint is relative to the letter, so it
                                        // is offset by GLetter.Location.
                                        startingPoint = GLetter.Location + Arrow.LastPathRan[currentPath].StartPoint;
                                    }
                                }
                            }
                        }
                        break;
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // A new handler is attached each time this case runs; any drawing error
                        // marks the test failed and sets _letsGo, so later handler calls go
                        // straight to LetsGo.
                        DrawingArea.DrawingError += (v_sender,v_args) =>{
                            _logger.Error("Letter Trace Failed");
                            _passed=false;
                            _letsGo=true;
                        };
                        // Only letters 25 wide or narrower get this PrepareForDrawing call.
                        if (GLetter.Width <= 25) DrawingArea.PrepareForDrawing(2048, 2048);
                        break;
                    case 8:
                        // Starts again from the first stroke and places the cursor at its start
                        // before the press at interaction 9.
                        currentPath = 0;
                        startingPoint = GLetter.Location + Arrow.LastPathRan[currentPath].StartPoint;
                        _automation.Controller.PreparePath(Arrow.LastPathRan[currentPath]);
                        break;
                    case 9:
                        // The startDraw guard makes the press happen once even if interaction 9
                        // lasts several calls, and it also arms the path walk in the -1 case.
                        if (!startDraw)
                        {
                            startDraw = true;
                            _automation.Controller.ClickOnPoint(GLetter.Location + Arrow.LastPathRan[currentPath].StartPoint);
                        }
                        break;
                    case 10:
                        // Releasing ends the stroke, and clearing startDraw stops the -1 case from
                        // walking any further.
                        _automation.Controller.ReleaseMouseButton(0, true);
                        startDraw = false;
                        break;
                    case 14:
                        // Even data sets replay once and then move on: the first visit calls Play
                        // Again and sets draws to 1, and the next visit calls Move On. Odd data
                        // sets call Play Again on every visit.
                        if (DataSet % 2 == 0)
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
                    // These interactions need no test action.
                    case 11:
                    case 12:
                    case 13:
                        break;


                }
            }
            catch (System.Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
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
                catch (System.Exception e)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
                    _logger.Error(e.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State,_currentInteraction);
                        break;
                    case 8:
                        // ClickSprite2 alternates between calls: one call presses GFirstLetter4
                        // and the next releases it, so the letter gets a full click while
                        // interaction 8 lasts.
                        ClickSprite2(GFirstLetter4, true);
                        break;
                }
            }
            catch (System.Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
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
                    catch (System.Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
                        _logger.Error(e.StackTrace);
                        _automation.PostFinalResult(false);
                        _letsGo = true;
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State,_currentInteraction);
                            break;
                        case 4:
                            // In these modes only the correct buttons are queued, so State 31's
                            // check expects exactly 2 clicks in total.
                            if (_automation.TestMode == TestModes.Default || _automation.TestMode == TestModes.AltNoLetter || _automation.TestMode == TestModes.AltMoveLetter)
                            {
                                GButtons.Where(x => (bool)x.Vars["correct"]).ToList().ForEach(_lettersToClick.Enqueue);
                            }
                            else if (_automation.TestMode == TestModes.AltLetters || _automation.TestMode == TestModes.MoveLetter)
                            {
                                // Modes that click wrong answers also pass through State 32, so
                                // its flow key is added, and only once even if interaction 4 is
                                // handled again.
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 32)))
                                    _automation.Flow.Add(string.Format("{0}.0", 32), false);
                                // Wrong buttons are queued ahead of the correct ones, so State 32
                                // is reached before State 31; State 31 then expects 6 clicks in
                                // total.
                                GButtons.Where(x => !(bool)x.Vars["correct"]).ToList().ForEach(_lettersToClick.Enqueue);
                                GButtons.Where(x => (bool)x.Vars["correct"]).ToList().ForEach(_lettersToClick.Enqueue);
                            }
                            break;
                        case 5:
                            // While a click is under way, the step only releases a held button; a
                            // new letter is taken from the queue only when the controller is idle.
                            if (_automation.Controller.IsProcessingClick)
                            {
                                if (_automation.Controller.IsMouseButtonPressed())
                                    _automation.Controller.ReleaseMouseButton();
                            }
                            else
                            {
                                SelectLetter();
                            }
                            break;
                    }
                }
                catch(Exception e)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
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
                    catch (System.Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
                        _logger.Error(e.StackTrace);
                        _automation.PostFinalResult(false);
                        _letsGo = true;
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Reaching this state requires that the last selected button was a
                            // correct one.
                            if (!PressedCorrectLetter)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - Correct Letter was expected to be pressed and wasn't.");
                                _passed = false;
                            }
                            break;
                        case 5:
                            // Until posted is set, this case keeps clicking or advances the
                            // posting sequence; after that, it only calls AutomationLetsGo.
                            if (!posted)
                            {
                                if (_automation.Controller.IsProcessingClick)
                                {
                                    if (_automation.Controller.IsMouseButtonPressed())
                                        _automation.Controller.ReleaseMouseButton();
                                }
                                else if(CorrectClicks != 2)
                                {
                                    SelectLetter();
                                }
                                else
                                {
                                    if (!posted)
                                    {
                                        // The expected total depends on mode: 2 when only correct
                                        // buttons were queued, 6 when wrong ones were queued
                                        // first.
                                        if (_automation.TestMode == TestModes.Default || _automation.TestMode == TestModes.AltNoLetter || _automation.TestMode == TestModes.AltMoveLetter)
                                        {
                                            if (TotalClickCount != 2)
                                            {
                                                _logger.Error("**AUTOMATION TEST FAILED** - TotalClickCount for Even dataset, should have been 2, but was (" + TotalClickCount + ")");
                                                _passed = false;
                                            }
                                        }
                                        else if (_automation.TestMode == TestModes.AltLetters || _automation.TestMode == TestModes.MoveLetter)
                                        {
                                            if (TotalClickCount != 6)
                                            {
                                                _logger.Error("**AUTOMATION TEST FAILED** - TotalClickCount for Even dataset, should have been 6, but was (" + TotalClickCount + ")");
                                                _passed = false;
                                            }
                                        }
                                    }
                                }

                                // Posting spreads over three calls, keyed by _automation.State: 0
                                // folds the flow check into _passed, 1 posts the final result, and
                                // 2 sets posted.
                                if (CorrectClicks == 2)
                                {
                                    if (!posted)
                                    {
                                        switch (_automation.State)
                                        {
                                            case 0:
                                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                                _automation.State += 1;
                                                break;

                                            case 1:
                                                _automation.PostFinalResult(_passed);
                                                _automation.State += 1;
                                                break;

                                            case 2:
                                                posted = true;
                                                break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                _automation.AutomationLetsGo(this);
                            }
                            break;
                    }
                }
                catch (System.Exception e)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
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
                    catch (System.Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
                        _logger.Error(e.StackTrace);
                        _automation.PostFinalResult(false);
                        _letsGo = true;
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // State 32 must follow a wrong click, so a correct last selection
                            // fails the test.
                            if (PressedCorrectLetter)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - InCorrect Letter was expected to be pressed and wasn't.");
                                _passed = false;
                            }
                            break;
                        case 5:
                        // Same release-or-select pattern as State 5, driving the next queued
                        // button while this state is active.
                        case 6:
                            if (_automation.Controller.IsProcessingClick)
                            {
                                if (_automation.Controller.IsMouseButtonPressed())
                                    _automation.Controller.ReleaseMouseButton();
                            }
                            else
                            {
                                SelectLetter();
                            }
                            break;
                    }
                }
                catch (System.Exception e)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }
            }
        }

        #endregion

        #region Wrapper Methods

        /// <summary>
        /// Attaches one-shot press handlers to the sprite, then clicks it and returns the
        /// controller's click point.
        /// </summary>
        private Point ClickSprite(ISprite sprite, bool center = true)
        {
            sprite.PressBegan += Test_LetterShapesAndSounds_PressBegan;
            sprite.Pressed += sprite_Pressed;
            sprite.PressEnded += Test_LetterShapesAndSounds_PressEnded;
            return _automation.Controller.ClickOnSprite(sprite, center);
        }

        /// <summary>
        /// Returns true when this call released a held button and false when it started a click, so
        /// repeated calls alternate press and release.
        /// </summary>
        private bool ClickSprite2(ISprite sprite, bool center = true)
        {
            if (_automation.Controller.IsMouseButtonPressed())
            {
                _automation.Controller.ReleaseMouseButton(0, true);
                return true;
            }
            else
            {
                _automation.Controller.ClickOnSprite(sprite, center);
                return false;
            }
        }

        /// <summary>
        /// Works like ClickSprite but clicks a given point; the press handlers are attached only
        /// when a sprite is passed.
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
        /// Detaches itself after the first Pressed event, so it fires once per click.
        /// </summary>
        void sprite_Pressed(object sender, PressEventArgs e)
        {
            (sender as ISprite).Pressed -= sprite_Pressed;
        }

        /// <summary>
        /// Releases the mouse button as soon as the press begins, so each click becomes a press and
        /// release, and then detaches itself.
        /// </summary>
        void Test_LetterShapesAndSounds_PressBegan(object sender, PressEventArgs e)
        {
            (sender as ISprite).PressBegan -= Test_LetterShapesAndSounds_PressBegan;
            _automation.Controller.ReleaseMouseButton(0, false);
        }

        /// <summary>
        /// Removes all three handlers, including any that have not fired yet, so nothing stays
        /// attached after the press ends.
        /// </summary>
        void Test_LetterShapesAndSounds_PressEnded(object sender, PressEventArgs e)
        {
            ISprite tmpSprite = (ISprite)sender;
            tmpSprite.PressBegan -= Test_LetterShapesAndSounds_PressBegan;
            tmpSprite.Pressed -= sprite_Pressed;
            tmpSprite.PressEnded -= Test_LetterShapesAndSounds_PressEnded;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Called at the top of every state handler, so a failure flagged on one call takes effect
        /// on the next.
        /// </summary>
        public void CheckLetsGo()
        {
            if (_letsGo)
                LetsGo();
        }

        /// <summary>
        /// Records the button's correctness before clicking so States 31 and 32 can check it at
        /// interaction 0. Dequeue throws on an empty queue, and the state's outer catch then posts
        /// a failed result.
        /// </summary>
        public void SelectLetter()
        {
            ISprite BToClick = _lettersToClick.Dequeue();
            PressedCorrectLetter = (bool)BToClick.Vars["correct"];
            TotalClickCount++;
            ClickSprite(BToClick);
        }

        #endregion
    }
}
