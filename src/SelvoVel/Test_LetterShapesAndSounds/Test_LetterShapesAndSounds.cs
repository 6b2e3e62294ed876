/*
 * Drives the LetterShapesAndSounds activity as an automated test whose path depends on whether
 * DataSet is even or odd. Each state method runs its base activity step, then acts on the
 * interaction it entered with. Those actions click the letter, trace its arrow paths with
 * simulated mouse movement, click a word's first letter, and click answer buttons taken from a
 * queue. State 5 fills that queue. SelectLetter drains it in states 5, 31 and 32, counting clicks
 * and recording whether the last one was correct. State 31 checks the totals and posts the result
 * once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.LetterShapesAndSounds;
using ValneRex.Attributes;
using QuaviTix;
using ValneRex.Sprites;
using ValneRex.Framework;
using Lanvania.Automation;
using ValneRex.Manager;
using System.Collections;

namespace SelvoVel.Test_LetterShapesAndSounds
{    
    [AutomationActivityTestAttribute]
    public class Test_LetterShapesAndSounds : LetterShapesAndSounds.LetterShapesAndSounds
    {        
        #region Properties

        /// <summary>
        /// Shared automation helper: holds the flow list, the EndTest flag and the click controller
        /// used by every state.
        /// </summary>
        private readonly IAutomation _automation;

        private readonly ILogger _logger;

        #endregion Properties

        #region Constructor(s)

        public Test_LetterShapesAndSounds(ActivityDependencies dependencies, IAutomation auto) : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;

            _automation.SetupAutomation(this, true);
            _automation.Flow.Add($"{1}.0", false);
            _automation.Flow.Add($"{2}.0", false);
            _automation.Flow.Add($"{3}.0", false);
            _automation.Flow.Add($"{4}.0", false);
            _automation.Flow.Add($"{5}.0", false);
            _automation.Flow.Add($"{31}.0", false);
            // Odd data sets also expect the incorrect-answer state 32, because state 5 queues
            // wrong buttons ahead of right ones for them; even data sets queue only correct
            // buttons and do not add 32.
            if (DataSet % 2 != 0)
                _automation.Flow.Add($"{32}.0", false);
        }

        #endregion Constructor(s)

        #region Member Fields

        private int _currentInteraction = -1;

        private bool _passed = true;

        /// <summary>
        /// Current pointer position while tracing; WalkPath advances it through its ref argument,
        /// and it is reset to the letter's location plus the next path's start point whenever a new
        /// path begins.
        /// </summary>
        private Point startingPoint;

        /// <summary>
        /// Buttons still to be clicked; filled at state 5 interaction 4 and consumed one per
        /// SelectLetter call.
        /// </summary>
        private Queue<IGraphic> _lettersToClick = new Queue<IGraphic>();

        /// <summary>
        /// Set once the final result has been posted, after which state 31 interaction 5 ends the
        /// activity.
        /// </summary>
        private bool posted = false;

        /// <summary>
        /// Reads and writes the helper's EndTest flag; the drawing-error handler sets it and
        /// CheckLetsGo reads it.
        /// </summary>
        private bool _letsGo
        {
            get { return _automation.EndTest; }
            set
            {
                _automation.EndTest = value;
            }
        }

        #endregion Member Fields

        #region StateMethods

        /// <summary>
        /// Overrides the base to return true unconditionally.
        /// </summary>
        public override bool IsPrintingEnabled
        {
            get
            {
                return true;
            }
        }

        [StateAttribute(1)]
        public void Initialize()
        {            
            // When the helper reports that the activity should end, it leaves through LetsGo and
            // skips both the base step and the automation switch.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    // Read before the base step, so the switch acts on the interaction this tick
                    // started in, even if base.Initialize advances it.
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.Initialize();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0: //Do when entering interaction.0
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            if (UtilBar.IsShowing == true)
                            {
                                _logger.Info("**** DEBUG **** -- Disable the UtilBar!");
                                UtilBar.Disable();
                            }
                            break;

                        case 21: // Play Letter 1, State 1 Interaction 21
                            // Clicks only while no click is in progress, so repeated ticks at
                            // interaction 21 do not stack clicks; the press is released by the
                            // PressBegan handler that ClickSprite attaches.
                            if (!_automation.Controller.IsProcessingClick)
                                ClickSprite(GLetter);
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [StateAttribute(2)]
        public void State2()
        {
            // State 2 has no switch of its own; the base IntroduceLetter step is handed to the
            // helper together with the current state and interaction.
            _automation.EmptyAutomationState(IntroduceLetter, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Tracing state kept across State3 ticks: startDraw is true while the button is held on a
        /// path, draws counts Play Again presses for even data sets, and currentPath indexes
        /// Arrow.LastPathRan.
        /// </summary>
        bool startDraw = false;
        int draws = 0;
        int currentPath = 0;
        [StateAttribute(3)]
        public void State3()
        {
            // Unlike the states that use CheckToEndActivity, this check has no else branch, so the
            // base step and the switch below still run on the tick that calls LetsGo.
            CheckLetsGo();
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.TraceLetter();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case -1:
                        // While the button is held, each tick moves the pointer along the current
                        // path with WalkPath and its final argument 10. When WalkPath returns
                        // true, the next path is prepared and startingPoint jumps to its start, so
                        // the letter is traced one path after another. Once currentPath reaches
                        // the path count, no further path is prepared.
                        if (startDraw)
                        {
                            if (_automation.Controller.WalkPath(ref startingPoint, GLetter, Arrow.LastPathRan[currentPath], 10))
                            {
                                currentPath++;
                                if (currentPath < Arrow.LastPathRan.Length)
                                {
                                    _automation.Controller.PreparePath(Arrow.LastPathRan[currentPath]);
                                    startingPoint = GLetter.Location + Arrow.LastPathRan[currentPath].StartPoint;
                                }
                            }
                        }
                        break;

                    case 0: // Interaction.State 3.0
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // On a drawing error the handler logs, fails the test and sets EndTest, so
                        // the next end-of-activity check leaves the activity.
                        DrawingArea.DrawingError += (sender, args) => { _logger.Error("Letter Trace Failed"); _passed = false; _letsGo = true; };

                        // Only letters 25 units wide or narrower get PrepareForDrawing called with
                        // 1024 by 1024.
                        if (GLetter.Width <= 25)
                            DrawingArea.PrepareForDrawing(1024, 1024);
                        break;

                    // Interactions 8, 9 and 10 run the trace in order: 8 resets to the first path
                    // and prepares it, 9 presses once at its start and sets startDraw so
                    // interaction -1 walks, and 10 releases the button and stops the walking.
                    case 8:
                        currentPath = 0;
                        startingPoint = GLetter.Location + Arrow.LastPathRan[currentPath].StartPoint;
                        _automation.Controller.PreparePath(Arrow.LastPathRan[currentPath]);
                        break;

                    case 9:
                        if (!startDraw)
                        {
                            startDraw = true;
                            // The press point is the path's StartPoint offset by the letter's
                            // location, the same point startingPoint was set to at interaction 8.
                            _automation.Controller.ClickOnPoint(GLetter.Location + Arrow.LastPathRan[currentPath].StartPoint);
                        }
                        break;

                    case 10:
                        _automation.Controller.ReleaseMouseButton(0, true);
                        startDraw = false;
                        break;

                    case 14:
                        // Even data sets trace twice: the first visit presses Play Again and
                        // counts it in draws, the second presses Move On. Odd data sets press Play
                        // Again on every visit.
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

                    // Interactions 11 to 13 need no automated action.
                    case 11:
                        break;

                    case 12:
                        break;

                    case 13:
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [StateAttribute(4)]
        public void State4()
        {
            CheckLetsGo();
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.SelectFirstLetterOfWord();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0: // Interaction.State 4.0
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case 5: // Play Letter 1, State 4 Interaction 5
                        // Releases any click still in progress when the activity reaches
                        // interaction 5.
                        if (_automation.Controller.IsProcessingClick)
                            _automation.Controller.ReleaseMouseButton(0, true);
                        break;

                    case 8: // Play Letter 1, State 4 Interaction 8
                        // Clicks the first letter only when no click is in progress.
                        if (!_automation.Controller.IsProcessingClick)
                            ClickSprite(GFirstLetter4);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [StateAttribute(5)]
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
                    try
                    {
                        base.Practice();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0: // Interaction.State 5.0
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case 4: // Interaction.State 5.4
                            // Even data sets queue only the correct buttons. Odd data sets queue
                            // every incorrect button first and then the correct ones, so the first
                            // click lands on an incorrect button whenever one exists. Each
                            // button's Vars["correct"] must hold a bool, since the cast unboxes
                            // it.
                            if (DataSet % 2 == 0)
                            {
                                GButtons.Where(x => (bool)x.Vars["correct"] == true).ToList().ForEach(_lettersToClick.Enqueue);
                            }
                            else
                            {
                                GButtons.Where(x => (bool)x.Vars["correct"] == false).ToList().ForEach(_lettersToClick.Enqueue);
                                GButtons.Where(x => (bool)x.Vars["correct"] == true).ToList().ForEach(_lettersToClick.Enqueue);
                            }
                            break;

                        case 5: // Interaction.State 5.5
                            // A new letter is clicked only on a tick with no click in progress;
                            // otherwise a button still held down is released.
                            if (_automation.Controller.IsProcessingClick)
                            {
                                if (_automation.Controller.IsMouseButtonPressed(0))
                                    _automation.Controller.ReleaseMouseButton(0);
                            }
                            else
                            {
                                SelectLetter();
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

        // Correct first letter
        [StateAttribute(31)]
        public void State31()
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
                        base.Correct();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0: // Interaction.State 31.0
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // PressedCorrectLetter holds the correctness of the last letter
                            // SelectLetter clicked, so reaching this correct-answer state expects
                            // that letter to have been correct.
                            if (!PressedCorrectLetter)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - Correct Letter was expected to be pressed and wasn't.");
                                _passed = false;
                            }
                            break;

                        case 5: // Interaction.State 31.5
                            // Until posted, each tick does one of three things: it releases a held
                            // button, checks the total click count once two correct clicks are
                            // counted, or clicks the next queued letter. After posting, later
                            // ticks end the activity.
                            if (!posted)
                            {
                                if (_automation.Controller.IsProcessingClick)
                                {
                                    if (_automation.Controller.IsMouseButtonPressed(0))
                                        _automation.Controller.ReleaseMouseButton(0);
                                }
                                else if (CorrectClicks == 2)
                                {
                                    if (!posted)
                                    {
                                        // Expected totals: an even data set clicks only correct
                                        // buttons, so two correct clicks mean exactly 2 clicks; an
                                        // odd data set is expected to need 6 clicks in all.
                                        if (DataSet % 2 == 0)
                                        {
                                            if (TotalClickCount != 2)
                                            {
                                                _logger.Error("**AUTOMATION TEST FAILED** - TotalClickCount for Even dataset, should have been 2, but was (" + TotalClickCount + ")");
                                                _passed = false;
                                            }
                                        }
                                        else
                                        {
                                            if (TotalClickCount != 6)
                                            {
                                                _logger.Error("**AUTOMATION TEST FAILED** - TotalClickCount for Odd dataset, should have been 6, but was (" + TotalClickCount + ")");
                                                _passed = false;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    SelectLetter();
                                }

                                // Checked again after the branch so the result is posted on the
                                // same tick as the count check, carrying any count failure into
                                // VerifyFlowAtEnd.
                                if (CorrectClicks == 2)
                                {
                                    if (!posted)
                                    {
                                        _passed = _automation.VerifyFlowAtEnd(_passed);
                                        _automation.PostFinalResult(_passed);

                                        posted = true;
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
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        // Incorrect first letter
        [StateAttribute(32)]
        public void State32()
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
                        base.Incorrect();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0: // Interaction.State 32.0
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Reaching the incorrect-answer state expects the last clicked letter
                            // to have been wrong.
                            if (PressedCorrectLetter)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - InCorrect Letter was expected to be pressed and wasn't.");
                                _passed = false;
                            }
                            break;

                        case 5: // Interaction.State 32.5
                        // Interactions 5 and 6 share the release-or-click-next handling, draining
                        // further letters from the queue.
                        case 6: // Interaction.State 32.6
                            if (_automation.Controller.IsProcessingClick)
                            {
                                if (_automation.Controller.IsMouseButtonPressed(0))
                                    _automation.Controller.ReleaseMouseButton(0);
                            }
                            else
                            {
                                SelectLetter();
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

        #endregion StateMethods

        #region Private Methods

        /**********   User Actions   **********/
        private Point ClickSprite(ISprite sprite, bool center = true)
        {
            // Handlers are attached before the click so the sprite's own press events drive the
            // release; each handler detaches itself when it fires.
            sprite.PressBegan += Test_LetterShapesAndSounds_PressBegan;
            sprite.Pressed += sprite_Pressed;
            sprite.PressEnded += Test_LetterShapesAndSounds_PressEnded;
            return _automation.Controller.ClickOnSprite(sprite, center);
        }

        private void sprite_Pressed(object sender, PressEventArgs e)
        {
            (sender as ISprite).Pressed -= sprite_Pressed;
        }

        /// <summary>
        /// Releases mouse button 0 as soon as the sprite reports that the press began, so the click
        /// becomes a short tap.
        /// </summary>
        private void Test_LetterShapesAndSounds_PressBegan(object sender, PressEventArgs e)
        {
            (sender as ISprite).PressBegan -= Test_LetterShapesAndSounds_PressBegan;
            _automation.Controller.ReleaseMouseButton(0);
        }

        /// <summary>
        /// Detaches all three handlers when the press ends; removing a handler that has already
        /// detached itself leaves the event unchanged.
        /// </summary>
        private void Test_LetterShapesAndSounds_PressEnded(object sender, PressEventArgs e)
        {
            var sprite = sender as ISprite;
            sprite.PressBegan -= Test_LetterShapesAndSounds_PressBegan;
            sprite.Pressed -= sprite_Pressed;
            sprite.PressEnded -= Test_LetterShapesAndSounds_PressEnded;
        }

        
        /// <summary>
        /// Calls LetsGo when EndTest is set, for example by the drawing-error handler in state 3.
        /// </summary>
        public void CheckLetsGo()
        {
            if (_letsGo)
                LetsGo();
        }

        /// <summary>
        /// Correctness of the most recently clicked letter and the running click count, read by
        /// states 31 and 32; PressedCorrectLetter starts true.
        /// </summary>
        private bool PressedCorrectLetter = true;
        private int TotalClickCount = 0;

        public void SelectLetter()
        {
            // Dequeue throws InvalidOperationException on an empty queue; the calling state's
            // outer catch logs it as an automation error.
            var nextLetter = _lettersToClick.Dequeue();
            // Recorded before the click, so the state the activity moves to can be checked against
            // it.
            PressedCorrectLetter = (bool)nextLetter.Vars["correct"];      
            TotalClickCount++;
            ClickSprite(nextLetter);
        }
        #endregion Private Methods
    }
}
