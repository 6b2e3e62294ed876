/*
 * Drives the LostCause activity as an automated test. It subclasses the activity and hides each
 * state method with one that first runs the activity's own state logic, then simulates mouse
 * presses, releases and drags through the injected IAutomation controller. Most handlers switch on
 * the interaction number read at entry. Interaction 0 records a flow checkpoint and resets
 * counters, and a later interaction runs a small step machine kept in _grade4SwitchCount_1 that
 * moves at most one step per call. The question handlers share target text, screen points, timers
 * and attempt counters as fields, so values left by one state carry into the next. The outro
 * checks the recorded flow once and posts the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.LostCause;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using ValneRex.Attributes;
using ValneRex.Factory;
using ValneRex.Static;
using ValneRex.Primitives;

namespace SelvoVel.Test_LostCause
{
    /// <summary>
    /// The handlers branch on _automation.TestMode. SimpleTest answers the effect, cause and signal
    /// questions wrongly before using the correct answer on the third try, while EnhanceableTest
    /// picks the correct answers directly.
    /// </summary>
    [AutomationActivityTest()]
    [AutomationMode(TestModes.SimpleTest, true)]
    [AutomationModeAttribute(TestModes.EnhanceableTest, true)]
    public class Test_LostCause : LostCause.LostCause
    {
        /// <summary>
        /// LostCause's state numbers, by the names this test gives them (OUTRO_DONE is the
        /// framework's reward screen state); Idle is the automation's own starting step.
        /// </summary>
        private static class State
        {
            /// <summary>
            /// Idle is the value the constructor gives _automation.State before any activity state
            /// runs; it matches no activity state.
            /// </summary>
            public const int Idle = 0;
            /// <summary>
            /// Each constant copies an inherited state number, so the StateAttribute tags and the
            /// flow keys built in setFlow use the same values as the activity itself.
            /// </summary>
            public const int SPLASH = SPLASH_STATE;
            public const int INTRO = INTRO_STATE;
            public const int REVIEW_1 = REVIEW_1_STATE;
            public const int REVIEW_2 = REVIEW_2_STATE;
            public const int QUESTION_EFFECT = QUESTION_EFFECT_STATE;
            public const int QUESTION = QUESTION_CAUSE_STATE;
            public const int QUESTION_SIGNAL = QUESTION_SIGNAL_STATE;
            public const int OUTRO = OUTRO_STATE;
            public const int OUTRO_DONE = -9999;
        }

        #region declarations

        private Random rnd = new Random();

        // declare variables
        private IDateTime _dateTime;
        private DateTime _listenTimer;
        // declare strings
        private string _text = "";
        /// <summary>
        /// Correct signal word for the signal question. It is set by findKeyWord or by the
        /// third-attempt branch, and cleared after each signal click.
        /// </summary>
        private string corrSignal = "";
        /// <summary>
        /// Wrong signal word most recently chosen by findKeyWord; it is also added to
        /// _wrongSelectableWords so later calls skip it.
        /// </summary>
        private string _testVar = "";

        // declare int
        int _grade4SwitchCount_1 = 0;

        /// <summary>
        /// Only printed by the debug logging shown here; the drag handlers set it to 8000 when they
        /// enter the drag step.
        /// </summary>
        private int _walkToPointDelayTimer = 8500;
        /// <summary>
        /// Copy of StateManager.Interaction taken before the base state method runs. Each handler's
        /// switch therefore acts on the interaction the call started in, even if the base method
        /// moves the interaction on during that call.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// One-based try counter for the question handlers. In SimpleTest the third try uses the
        /// correct answer. After that try the effect and cause handlers reset it to 1, while the
        /// signal handler lets it reach 4 and advances the state.
        /// </summary>
        private int _clickAttempts = 1;
        /// <summary>
        /// Number of finished effect drops. In EnhanceableTest, once it reaches the number of
        /// effect boxes, the effect target stays locked.
        /// </summary>
        private int _effectAttempts = 0;
        /// <summary>
        /// Number of finished cause drops. It plays the same role for the cause boxes and also
        /// takes part in choosing the correct cause on the third try.
        /// </summary>
        private int _causeClickAttempts = 0;
        /// <summary>
        /// Step size handed to WalkToPoint. Outside GUI mode the effect drag lowers it to 3 and the
        /// cause drag to 1. Nothing here raises it again, so a lowered value holds for all later
        /// drags.
        /// </summary>
        int _walkSpeed = 20;
        /// <summary>
        /// Pixels added below the top edge of the target box to get the drop point's Y. It starts
        /// at 10, becomes 24 once an effect drag runs outside GUI mode, and the cause drag reuses
        /// whatever value it holds.
        /// </summary>
        int _endPointDropLocationModifier = 10;
        /// <summary>
        /// Signal words already clicked as wrong answers; findKeyWord skips them. The list is
        /// cleared only at QuestionState's interaction 0, not when the signal state starts.
        /// </summary>
        private List<string> _wrongSelectableWords = new List<string>();
        // declare DateTimes
        private DateTime _startTime;
        // declare Points
        private QuaviTix.Point _beginPoint;
        /// <summary>
        /// Drag start and drop target. _beginPoint is the point ClickOnSprite returns when the
        /// draggable is pressed, and it is passed by ref to WalkToPoint so that call can update it
        /// between calls.
        /// </summary>
        private QuaviTix.Point _endPoint;
        /// <summary>
        /// Screen point to click. It is the text-relative word centre returned by
        /// GetCenterOfFirstWordWithin or GetCenterOfLastWordWithin plus the passage text object's
        /// ScreenLocation.
        /// </summary>
        private QuaviTix.Point _wordInSentence;
        // bools for mode and run
        bool _runComplete = false;
        /// <summary>
        /// True while the current target text and click point are fixed. The question handlers
        /// clear it after each drop so the next call picks a new target and restarts at step 0. In
        /// EnhanceableTest it is set again once every box has been tried.
        /// </summary>
        bool _tmpBool = false;
        /// <summary>
        /// In the effect question, true means the listen button must be clicked first; this is set
        /// only in SimpleTest. In the cause question, step 1 waits for it to be false. In the
        /// signal question, true means a word is already chosen, so findKeyWord does not run again.
        /// </summary>
        bool _runOnce = false;
        /// <summary>
        /// False when choosing a wrong target threw. The handler then skips its step machine for
        /// that call and tries the choice again on the next one.
        /// </summary>
        bool _audioDone = false;
        /// <summary>
        /// Makes the outro verify and post the final result only once; later calls at the same
        /// interaction go to AutomationLetsGo instead.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Starts true and is replaced by whatever VerifyFlowAtEnd returns when the outro posts the
        /// result.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Set by CheckLetsGo when the timeout passes. LetsGo is only called on a later CheckLetsGo
        /// call.
        /// </summary>
        private bool _letsGo = false;
        /// <summary>
        /// When true, the constructor turns on verbose output, the grid and the mouse indicator,
        /// and the handlers write diagnostic warnings. It is false here, so those branches are
        /// skipped.
        /// </summary>
        bool printDebug = false;
        #endregion
        private readonly IAutomationDetector _automationDetector;
        private readonly IAutomation _automation;
        private readonly ValneRex.Framework.ILogger _logger;

        #region Constructors

        /// <summary>
        /// The base activity is built from the dependencies and the three factories. Then
        /// automation is set up for this instance, the state is set to Idle, the clock is read, and
        /// the expected flow is registered.
        /// </summary>
        public Test_LostCause(ActivityDependencies dependencies,
                          IAutomation auto,
                          IDateTime datetime,
                          IAutomationDetector automationDetector, 
                          ISelectableTextFactory selectableTextFactory, 
                          IProgressDotsFactory progressDotsFactory, 
                          IAudioSyncHighlighterFactory audioSyncHighlighterFactory) 
                          : base(dependencies,
                                    selectableTextFactory, 
                                    progressDotsFactory, 
                                    audioSyncHighlighterFactory)
        {
            _automation = auto;
            _automationDetector = automationDetector;
            _logger = dependencies.Logger;

            _automation.SetupAutomation(this, true);
            if (printDebug)
            {
                _automation.Verbose = true;
                _automation.Controller.CreateGrid(this);
                _automation.Controller.CreateMouseIndicator(this);
            }

            // everything starts in idle mode
            _automation.State = State.Idle;
            _dateTime = datetime;
            // _startTime is the reference for every timed wait and for the timeout in CheckLetsGo.
            // Handlers reset it at many points, so it does not stay equal to the construction
            // time.
            _startTime = _dateTime.Now;
            _listenTimer = datetime.Now;
            // setFlow registers one checkpoint per activity state. Each checkpoint is later
            // recorded by VerifyFlow at that state's interaction 0 and checked in the outro by
            // VerifyFlowAtEnd.
            setFlow();
        }
        #endregion

        #region override State methods

        /// <summary>
        /// Splash needs no simulated input. The base splash method is handed to
        /// EmptyAutomationState together with the current state and interaction.
        /// </summary>
        [StateAttribute((int)State.SPLASH)]
        public new void SplashState()
        {
            _automation.EmptyAutomationState(base.SplashState, StateManager.State, StateManager.Interaction);

        }

        /// <summary>
        /// Intro is handled like the splash: the base method goes to EmptyAutomationState and no
        /// input is simulated here.
        /// </summary>
        [StateAttribute((int)State.INTRO)]
        public new void IntroState()
        {
            _automation.EmptyAutomationState(base.IntroState, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// Every call first asks CheckToEndActivity and calls LetsGo instead of running the state
        /// when it returns true. Otherwise the base review logic runs in its own try, so a failure
        /// there is logged and the automation still acts. The outer try logs failures of the
        /// automation's own steps.
        /// </summary>
        [StateAttribute((int)State.REVIEW_1)]
        public new void Review1State()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.Review1State();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        // Interaction 0 records this state's flow checkpoint and restarts the
                        // timer that gates the click at interaction 5.
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            _startTime = _dateTime.Now;
                            break;
                        // Trace of clickOnASprite here: the first call more than 2000 ms after the
                        // reset presses the button. The next call finds the mouse down, releases
                        // it and resets _startTime, so presses are at least 2 s apart.
                        case 5:
                            if (printDebug) _logger.Warning("   %%%%%%%%%%%%%%%%%%%% State (" + StateManager.State + "." + StateManager.Interaction + ") %%%%%%%%%%%%%%%%%%%%");

                            // this used to be 2 seconds, then when Test2 set to 1 second, mode 2 would run 16, 17, 18, 19; it was too fast
                            // now it is 2, and these numbers seem to work.
                            if ((_dateTime.Now - _startTime).TotalMilliseconds > 2000)
                                clickOnASprite(base.Test_clickHereButton);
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
        /// Same pattern as Review1State: end check, base logic in its own try, a checkpoint at
        /// interaction 0, and timed clicks on Test_clickHereButton at interaction 5.
        /// </summary>
        [StateAttribute((int)State.REVIEW_2)]
        public new void Review2State()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.Review2State();
                    }

                    catch (Exception ex)
                    {
                        _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            _startTime = _dateTime.Now;
                            break;
                        case 5:
                            if (printDebug) _logger.Warning("   %%%%%%%%%%%%%%%%%%%% State (" + StateManager.State + "." + StateManager.Interaction + ") %%%%%%%%%%%%%%%%%%%%");

                             if ((_dateTime.Now - _startTime).TotalMilliseconds > 2000)
                                clickOnASprite(base.Test_clickHereButton);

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
        /// Answers the effect question by clicking a sentence in the passage and dragging the
        /// draggable box into the first empty effect box. Interaction 0 resets the shared counters.
        /// At interaction 5 each call may choose the target text, then advances one step: 0
        /// releases the mouse, 1 optionally clicks the listen button and then clicks the sentence,
        /// 2 releases, 3 drags, and 4 drops and counts the attempt.
        /// </summary>
        [StateAttribute((int)State.QUESTION_EFFECT)]
        public new void QuestionEffectState()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.QuestionEffectState();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        // Resets the attempt counters and step for a new question. _audioDone
                        // starts true so the first pass reaches the step machine. _startTime
                        // restarts the 7 s wait before the sentence click.
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            _clickAttempts = 1;
                            _grade4SwitchCount_1 = 0;
                            _runComplete = false;
                            _tmpBool = false;
                            _audioDone = true;
                            _effectAttempts = 0;
                            _startTime = _dateTime.Now;
                            
                            // Only SimpleTest clicks the listen button before answering.
                            // EnhanceableTest skips straight to the sentence click.
                            if (_automation.TestMode == TestModes.SimpleTest)
                            {
                                _runOnce = true;
                            }
                            else
                            {
                                _runOnce = false;
                            } // _runOnce to click the listen button


                            if (printDebug)
                            {
                                // stats
                                _logger.Warning("   %%%%%%%%%%%%%%%%%%%% State (" + StateManager.State + "." + StateManager.Interaction + ") %%%%%%%%%%%%%%%%%%%%");
                                _logger.Warning("\t\t\t================== timer set to: [" + _walkToPointDelayTimer + "]");
                                _logger.Warning("\t\t\t================== Test_questionNumber: [" + Test_questionNumber + "]");
                                _logger.Warning("\t\t\t================== _tmpBool: [" + _tmpBool + "]");
                                _logger.Warning("\t\t\t================== _audioDone: [" + _audioDone + "]");

                                if (_runOnce)
                                {
                                    _logger.Warning("\t==========================================================================");
                                    _logger.Warning("\t===================== Click on the help button!!!!! ======================");
                                    _logger.Warning("\t==========================================================================");

                                }
                            } // end if print debug
                            break;

                        // While _tmpBool is false, every call re-chooses _text. _text is the
                        // Selectables key whose value is the wanted sentence.
                        case 5:

                            if (_automation.TestMode == TestModes.EnhanceableTest)
                            {
                                if (!_tmpBool)
                                {
                                    // Takes the first effect whose text is not already shown in an
                                    // effect box. First throws when every effect is placed, and
                                    // Single throws when zero or several selectables carry that
                                    // value. The outer catch logs either case and the next call
                                    // tries again.
                                    string firstEffect = base.Test_questionData.Effects.Except(base.Test_effectBoxes.Where(x => !string.IsNullOrEmpty(x.GetText())).Select(x => x.GetText()).ToList()).ToList().First();

                                    _text = base.Test_questionData.Selectables.Single(x => x.Value == firstEffect).Key;
                                    _audioDone = true;
                                }
                                if (printDebug)
                                {
                                    _logger.Warning("   ***************** EFFECT text to click on(_text) = " + _text + " *****************");

                                    _logger.Warning("\t\t\t================== Testmode: [" + _automation.TestMode + "]");
                                    _logger.Warning("\t\t\t================== timer set to: [" + _walkToPointDelayTimer + "]");
                                    _logger.Warning("\t\t\t================== Test_questionNumber: [" + Test_questionNumber + "]");
                                    _logger.Warning("\t\t\t================== _tmpBool: [" + _tmpBool + "]");
                                    _logger.Warning("\t\t\t================== _audioDone: [" + _audioDone + "]");
                                }
                            }
                            if (_automation.TestMode == TestModes.SimpleTest)
                            {
                                if (!_tmpBool)
                                {
                                    // On the third SimpleTest try the correct effect is chosen the
                                    // same way as in EnhanceableTest; tries 1 and 2 use a wrong
                                    // sentence.
                                    if (_clickAttempts == 3)
                                    {
                                        string firstEffect = base.Test_questionData.Effects.Except(base.Test_effectBoxes.Where(x => !string.IsNullOrEmpty(x.GetText())).Select(x => x.GetText()).ToList()).ToList().First();

                                        _text = base.Test_questionData.Selectables.Single(x => x.Value == firstEffect).Key;
                                    } // end if (_clickAttempts == 3)
                                    else
                                    {
                                        // moving off grade 4 setup.
                                        try
                                        {
                                            // Wrong-answer choice. Passage choices are keys,
                                            // mapped to their Selectables values. The first
                                            // corrected selectable that is not an effect and
                                            // matches one of those values is kept. For example, if
                                            // the choices are keys k1 and k2 and only k2's value
                                            // is a corrected non-effect, _text ends up as k2.
                                            string sentence = base.Test_questionData.SelectablesCorrected.Except(base.Test_questionData.Effects).ToList().Intersect(base.Test_passageText.GetChoices().ToList().Select(x => base.Test_questionData.Selectables.Single(y => y.Key == x).Value).ToList()).ToList().FirstOrDefault();

                                            _text = base.Test_questionData.Selectables.Single(x => x.Value == sentence).Key;

                                            _audioDone = true;
                                        } // end try
                                        catch (Exception)
                                        {
                                            // Any failure while choosing, including no candidate
                                            // being found, is treated as not ready yet. _audioDone
                                            // false skips the steps below, and _tmpBool stays
                                            // false, so the choice is retried on the next call.
                                            _audioDone = false;

                                            _logger.Info("   Audio still playing, [" + _dateTime.Now + "] *****************", false);
                                        } // end catch
                                    } // end else

                                    if (printDebug)
                                    {
                                        _logger.Warning("   ***************** EFFECT text to click on(_text) = " + _text + " *****************");
                                        _logger.Warning("   @@ >>>>>>>>>>>>>>>>> Test_questionNumber = " + Test_questionNumber + " <<<<<<<<<<<<<<<<  @@");
                                    }

                                } // end if (!_tmp)
                            } // end if (_automation.TestMode == TestModes.SimpleTest)

                            if (_audioDone)
                            {
                                if (!_tmpBool)
                                {
                                    // The text-relative centre of the target's first word is
                                    // shifted by the text object's screen location to get the
                                    // point the controller clicks.
                                    _wordInSentence = _automation.GetCenterOfFirstWordWithin(base.Test_passageText.TextObject, _text) + base.Test_passageText.TextObject.ScreenLocation;
                                    
                                    // For DataSet 1 or 6 the last word's centre replaces the first
                                    // word's point computed just above.
                                    if (DataSet == 1 || DataSet == 6)
                                    {
                                        if (printDebug) _logger.Warning("\t\t\t\t\t**************** Get center of last word instead of first ");

                                        _wordInSentence = _automation.GetCenterOfLastWordWithin(base.Test_passageText.TextObject, _text) + base.Test_passageText.TextObject.ScreenLocation;
                                    }
                                    if (DataSet == 6)
                                    {
                                        // dataset 6 is tricky; the material extends past the defined height and the passage is too large for flowtext.  Add to y for higher pt size.
                                        _wordInSentence.Y = _wordInSentence.Y + 5;
                                    }
                                    // Locks the target so later calls keep this text and point
                                    // until the drop clears _tmpBool. The step machine restarts at
                                    // step 0.
                                    _tmpBool = true;
                                    _grade4SwitchCount_1 = 0;
                                }

                                switch (_grade4SwitchCount_1)
                                {
                                    // Step 0 makes sure no button is held before anything is
                                    // pressed, then moves to step 1 either way.
                                    case 0:
                                        if (_automation.Controller.IsMouseButtonPressed(0))
                                        {
                                            releaseMouse();

                                            _grade4SwitchCount_1 = 1;
                                        }
                                        else
                                        {
                                            _grade4SwitchCount_1 = 1;
                                        } // end else


                                        break;
                                    // Step 1, listen-button path. helpButton presses on one call
                                    // and releases on the next, and the release clears _runOnce
                                    // and restarts _startTime. For 3rd grade the button is
                                    // skipped, and for DataSet 6 _runOnce is simply cleared
                                    // without a click.
                                    case 1:
                                        // click the audio button
                                        if (_runOnce && base.Test_allData.GradeLevel != "3rd")
                                        {
                                            if (DataSet != 6)
                                            {
                                                helpButton();
                                            }
                                            else
                                            {
                                                #region Test_Dataset 6
                                                _runOnce = false;
                                                #endregion
                                            }
                                        }
                                        else
                                        {
                                            _runOnce = false;
                                            // The sentence click waits until the passage audio and
                                            // the correct sound effect are both silent and more
                                            // than 7000 ms have passed since _startTime. For
                                            // example, after the listen button is released, the
                                            // click comes at least 7 s later.
                                            if (!base.Test_passageAudio.IsPlaying)
                                            {
                                                if (printDebug)
                                                {
                                                    _logger.Warning("QUESTION_EFFECT_STATE_4 ============ Click on the sentence: [" + _text + "]\t");
                                                    _logger.Warning("   ---------------Number of tries to click the effect: " + _clickAttempts);
                                                    _logger.Warning("   ---------------Backdrop Screen Location: " + base.Test_passageBackdrop.Location);
                                                    _logger.Warning("   ---------------Sentence Height " + base.Test_passageText.TextObject.Height + ": ");
                                                    _logger.Warning("   ---------------Sentence Width " + base.Test_passageText.TextObject.Width + ": ");
                                                    _logger.Warning("   ---------------UserInput is  " + UserInput.IsEnabled + ": ");
                                                } // end if (printDebug)

                                                if (!base.Test_correctSfx.IsPlaying)
                                                {

                                                    if (!_runOnce)
                                                    {
                                                        if ((_dateTime.Now - _startTime).TotalMilliseconds > 7000)
                                                        {
                                                            clickOnPoint(_wordInSentence);
                                                            _grade4SwitchCount_1 = 2;
                                                        }
                                                    }
                                                } // end if audio is not playing
                                            } // end if audio is not playing one last check
                                        } // end else
                                        break;
                                    // Step 2 releases the sentence click and moves to the drag
                                    // step.
                                    case 2:
                                        // Release mouse from clicking on audio button
                                        if (_automation.Controller.IsMouseButtonPressed(0))
                                        {
                                            releaseMouse();
                                            _grade4SwitchCount_1 = 3;
                                            _walkToPointDelayTimer = 8000;
                                        }
                                        else
                                        {
                                            _grade4SwitchCount_1 = 3;
                                            _walkToPointDelayTimer = 8000;
                                        }
                                        break;

                                    // Step 3 has two phases. With the button up it presses on the
                                    // draggable and fixes the drop point. With the button held it
                                    // walks the pointer toward the drop point on each call until
                                    // WalkToPoint reports arrival.
                                    case 3:
                                        // Drag the box to the cause/effect location
                                        if (printDebug) _logger.Warning("QUESTION_EFFECT_STATE_4 ============ Drag the box to the cause/effect location\t");

                                        // Outside GUI mode the drag uses smaller steps and a drop
                                        // point 24 pixels below the box top instead of 10. Both
                                        // values persist into the cause question.
                                        if (!_automationDetector.IsGUIMode)
                                        {
                                            _walkSpeed = 3;
                                            _endPointDropLocationModifier = 24;
                                        }

                                        if (!_runComplete)
                                        {
                                            // Arrival restarts _startTime, which then gates the
                                            // next sentence click, and moves to step 4 so the
                                            // button is released on the following call.
                                            if (_automation.Controller.IsMouseButtonPressed(0))
                                            {
                                                if (_automation.Controller.WalkToPoint(ref _beginPoint, _endPoint, _walkSpeed, true))
                                                {
                                                    if (printDebug)
                                                    {
                                                        _logger.Warning("   --------------- Draggable box screen Location " + base.Test_draggable.ContainerSprite.ScreenLocation);
                                                        _logger.Warning("   --------------- Draggable box destination upper left corner " + base.Test_draggable.Location + " ");
                                                    }


                                                    _startTime = _dateTime.Now;
                                                    _grade4SwitchCount_1 = 4;
                                                } // Drag is done


                                                if (printDebug) _logger.Warning("   %%%%%%%%%%%%%%%%%%%%%%  Draggable box screen Location " + base.Test_draggable.ContainerSprite.ScreenLocation);
                                            }
                                            else
                                            {

                                                // The first effect box with empty text is the drop
                                                // target. If none is empty, effectBox is null, the
                                                // _endPoint line throws, and the outer catch logs
                                                // it.
                                                Box effectBox = base.Test_effectBoxes.FirstOrDefault(x => string.IsNullOrEmpty(x.GetText()));
                                                // make start point the center of the Draggable Box
                                                _beginPoint = _automation.Controller.ClickOnSprite(base.Test_draggable.ContainerSprite, false, 0, (float)(base.Test_draggable.Width * 0.5), (float)(base.Test_draggable.Height * 0.9), 10);

                                                // Drop point example: a box at X 100, width 200, top
                                                // 300, with the modifier at 10, gives the point
                                                // (200, 310), the horizontal centre just below the
                                                // top edge.
                                                _endPoint = new QuaviTix.Point(effectBox.Location.X + effectBox.Width/2, effectBox.Location.Y + _endPointDropLocationModifier);

                                                if (printDebug)
                                                {
                                                    _logger.Warning("   ---------------Draggable box screen Location " + base.Test_draggable.ContainerSprite.ScreenLocation);
                                                    _logger.Warning("   ---------------Draggable box Height " + base.Test_draggable.ContainerSprite.Height + " ");
                                                    _logger.Warning("   ---------------Draggable box Width " + base.Test_draggable.ContainerSprite.Width + " ");
                                                    _logger.Warning("   ---------------Draggable box endpoint " + _endPoint + " ");
                                                    _logger.Warning("   ---------------Draggable box destination upper left corner " + base.Test_draggable.Location + " ");
                                                    _logger.Warning("   ---------------Draggable box destination height " + base.Test_draggable.Height + " ");
                                                    _logger.Warning("   ---------------Draggable box destination width " + base.Test_draggable.Width + " ");

                                                }
                                            }
                                        }
                                        break;

                                    // Step 4 drops the box by releasing the mouse, clears the
                                    // target lock and counts the drop.
                                    case 4:
                                        // release mouse
                                        _logger.Info("   >>>>>>>>>>>>>>>>>>>>>>>>>> Finished with the drag EFFECT box to location <<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<< ", false);
                                        releaseMouse();
                                        _tmpBool = false;

                                        _effectAttempts++;

                                        // if I use this, I need to only do drags twice, once with a wrong box
                                        if (_automation.TestMode == TestModes.EnhanceableTest)
                                        {
                                            // EnhanceableTest example: with 2 effect boxes, the
                                            // second drop makes _effectAttempts 2, so the lock is
                                            // set again. With _tmpBool true no new target is
                                            // chosen, and the step stays at 4, repeating the
                                            // release each call.
                                            if (!(_effectAttempts < base.Test_effectBoxes.Count()))
                                            {
                                                _tmpBool = true;
                                            } // end if (!(_effectAttempts < base.Test_effectBoxes.Count()))
                                        } // end if (_automation.TestMode == TestModes.EnhanceableTest)

                                        // SimpleTest trace: drops 1 and 2 use wrong sentences and
                                        // drop 3 the correct effect, then _clickAttempts returns
                                        // to 1. Because _tmpBool is now false, the next call
                                        // re-chooses the target and restarts at step 0.
                                        if (_automation.TestMode == TestModes.SimpleTest)
                                        {
                                            if (_clickAttempts < 3)
                                            {
                                                _clickAttempts++;
                                                 _grade4SwitchCount_1 = 1;
                                            }
                                            else
                                            {
                                                _runComplete = false;
                                                _tmpBool = false;
                                                _clickAttempts = 1;
                                                _grade4SwitchCount_1 = 1;
                                            }
                                        }
                                        break;
                                } //vend 
                            }
                            break;
                        default: break;
                    }

                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Answers the cause question at interaction 3 the same way the effect question is
        /// answered, but with causes and cause boxes. There is no listen-button click, no DataSet
        /// adjustment of the click point, and no check of the correct sound effect.
        /// </summary>
        [StateAttribute((int)State.QUESTION)]
        public new void QuestionState()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.QuestionState();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        // Besides resetting the counters, this clears the list of wrong signal
                        // words for the signal question that follows. _startTime and _runOnce are
                        // not reset here, so they keep the values the effect question left.
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            _clickAttempts = 1;
                            _grade4SwitchCount_1 = 0;
                            _runComplete = false;
                            _tmpBool = false;
                            _audioDone = true;
                            _causeClickAttempts = 0;
                            _wrongSelectableWords.Clear();
                            break;
                        case 3:
                            {
                                #region Cause...input the Correct

                                if (printDebug)
                                {
                                    _logger.Warning("   %%%%%%%%%%%%%%%%%%%% State (" + StateManager.State + "." + StateManager.Interaction + ") %%%%%%%%%%%%%%%%%%%%");
                                    _logger.Warning("\t\t\t================== timer set to: [" + _walkToPointDelayTimer + "]");
                                    _logger.Warning("\t\t\t================== Test_questionNumber: [" + Test_questionNumber + "]");
                                    _logger.Warning("\t\t\t================== _tmpBool: [" + _tmpBool + "]");
                                    _logger.Warning("\t\t\t================== _audioDone: [" + _audioDone + "]");
                                    _logger.Warning("\t\t\t================== _clickAttempts: [" + _clickAttempts + "]");
                                    _logger.Warning("\t\t\t================== _causeClickAttempts: [" + _causeClickAttempts + "]");
                                }

                                if (_automation.TestMode == TestModes.EnhanceableTest)
                                {
                                    if (!_tmpBool)
                                    {
                                        // Correct-cause choice: the first cause not already shown
                                        // in a cause box, mapped back to its Selectables key. It
                                        // throws when every cause is placed, and the outer catch
                                        // logs that.
                                        string firstCause = base.Test_questionData.Causes.Except(base.Test_causeBoxes.Where(x => !string.IsNullOrEmpty(x.GetText())).Select(x => x.GetText()).ToList()).ToList().First();

                                        _text = base.Test_questionData.Selectables.Single(x => x.Value == firstCause).Key;
                                        _audioDone = true;
                                    }
                                    if (printDebug)
                                    {
                                        _logger.Warning("   ***************** CAUSE text to click on(_text) = " + _text + " *****************");
                                        
                                        _logger.Warning("\t\t\t================== Testmode: [" + _automation.TestMode + "]");
                                        _logger.Warning("\t\t\t================== timer set to: [" + _walkToPointDelayTimer + "]");
                                        _logger.Warning("\t\t\t================== Test_questionNumber: [" + Test_questionNumber + "]");
                                        _logger.Warning("\t\t\t================== _tmpBool: [" + _tmpBool + "]");
                                        _logger.Warning("\t\t\t================== _audioDone: [" + _audioDone + "]");
                                    }
                                }
                                if (_automation.TestMode == TestModes.SimpleTest)
                                {
                                    if (!_tmpBool)
                                    {
                                        // Trace from a fresh start: the first three drags have
                                        // _clickAttempts 1, 2, 3 with _causeClickAttempts 0, 1, 2.
                                        // Only the third therefore takes the correct cause; the
                                        // other two go to the wrong-answer branch.
                                        if (_clickAttempts == 3 && _causeClickAttempts != 3)
                                        {
                                            string firstCause = base.Test_questionData.Causes.Except(base.Test_causeBoxes.Where(x => !string.IsNullOrEmpty(x.GetText())).Select(x => x.GetText()).ToList()).ToList().First();

                                            _text = base.Test_questionData.Selectables.Single(x => x.Value == firstCause).Key;
                                        } // end if (_clickAttempts == 3)
                                        else
                                        {
                                            // Assume that the mouse point selected is correct; get the string at that point and use it for check test box

                                            // moving off grade 4 setup.
                                            try
                                            {
                                                // Same wrong-answer choice as in the effect
                                                // question, excluding causes instead of effects.
                                                // Failure is again treated as not ready and retried
                                                // on the next call.
                                                string sentence = base.Test_questionData.SelectablesCorrected.Except(base.Test_questionData.Causes).ToList().Intersect(base.Test_passageText.GetChoices().ToList().Select(x => base.Test_questionData.Selectables.Single(y => y.Key == x).Value).ToList()).ToList().FirstOrDefault();

                                                _text = base.Test_questionData.Selectables.Single(x => x.Value == sentence).Key;
                                                _audioDone = true;
                                            }
                                            catch (Exception)
                                            {
                                                _audioDone = false;

                                                _logger.Info("   Audio still playing, [" + _dateTime.Now + "] *****************", false);
                                            }
                                        } // end else

                                        if (printDebug)
                                        {
                                            _logger.Warning("   ***************** CAUSE text to click on(_text) = " + _text + " *****************");
                                            _logger.Warning("   @@ >>>>>>>>>>>>>>>>> Test_questionNumber = " + Test_questionNumber + " <<<<<<<<<<<<<<<<  @@");
                                        }

                                    } // end if (!_tmp)
                                } // end if (_automation.TestMode == TestModes.SimpleTest)        

                                if (_audioDone)
                                {
                                    if (!_tmpBool)
                                    {
                                        // Causes always use the centre of the first word; there is
                                        // no last-word or offset rule here.
                                        _wordInSentence = _automation.GetCenterOfFirstWordWithin(base.Test_passageText.TextObject, _text) + base.Test_passageText.TextObject.ScreenLocation;
                                        _tmpBool = true;
                                        _grade4SwitchCount_1 = 0;
                                    }

                                    switch (_grade4SwitchCount_1)
                                    {
                                        case 0:
                                            if (_automation.Controller.IsMouseButtonPressed(0))
                                            {
                                                releaseMouse();

                                                _grade4SwitchCount_1 = 1;
                                            }
                                            else
                                            {
                                                _grade4SwitchCount_1 = 1;
                                            } // end else


                                            break;
                                        case 1:
                                            // The sentence click needs silent passage audio,
                                            // _runOnce false and more than 7000 ms since
                                            // _startTime. Since _startTime is not reset on entry,
                                            // the first wait counts from its last reset, such as
                                            // the end of the last effect drag.
                                            if (!base.Test_passageAudio.IsPlaying)
                                            {
                                                if (printDebug)
                                                {
                                                    _logger.Warning("QUESTION_CAUSE_STATE ============ Click on the sentence: [" + _text + "]\t");
                                                    _logger.Warning("   ---------------Number of tries to click the cause: " + _clickAttempts);
                                                    _logger.Warning("   ---------------Backdrop Screen Location: " + base.Test_passageBackdrop.Location);
                                                    _logger.Warning("   ---------------Sentence Height " + base.Test_passageText.TextObject.Height + ": ");
                                                    _logger.Warning("   ---------------Sentence Width " + base.Test_passageText.TextObject.Width + ": ");
                                                } // end if (printDebug)

                                                if (!_runOnce)
                                                {
                                                    if ((_dateTime.Now - _startTime).TotalMilliseconds > 7000)
                                                    {
                                                        clickOnPoint(_wordInSentence);
                                                        _grade4SwitchCount_1 = 2;
                                                    }
                                                }
                                            } // end if audio is not playing
                                            break;
                                        case 2:
                                            // Release mouse from clicking on audio button
                                            if (_automation.Controller.IsMouseButtonPressed(0))
                                            {
                                                releaseMouse();

                                                _grade4SwitchCount_1 = 3;
                                                _walkToPointDelayTimer = 8000;
                                            }
                                            else
                                            {
                                                _grade4SwitchCount_1 = 3;
                                                _walkToPointDelayTimer = 8000;
                                            }
                                            break;

                                        case 3:
                                            // Drag the box to the cause/effect location
                                            if (printDebug) _logger.Warning("QUESTION_CAUSE_STATE ============ Drag the box to the cause/effect location\t");

                                            // Outside GUI mode the cause drag moves one unit per
                                            // step. The drop offset is not set here and keeps its
                                            // current value.
                                            if (!_automationDetector.IsGUIMode)
                                            {
                                                _walkSpeed = 1;
                                            }

                                            if (!_runComplete)
                                            {
                                                if (_automation.Controller.IsMouseButtonPressed(0))
                                                {
                                                    if (_automation.Controller.WalkToPoint(ref _beginPoint, _endPoint, _walkSpeed, true))
                                                    {
                                                        if (printDebug)
                                                        {
                                                            _logger.Warning("   --------------- Draggable box screen Location " + base.Test_draggable.ContainerSprite.ScreenLocation);
                                                            _logger.Warning("   --------------- Draggable box destination upper left corner " + base.Test_draggable.Location + " ");
                                                        }

                                                        _startTime = _dateTime.Now;
                                                        _grade4SwitchCount_1 = 4;
                                                    } // Drag is done


                                                    if (printDebug) _logger.Warning("   %%%%%%%%%%%%%%%%%%%%%%  Draggable box screen Location " + base.Test_draggable.ContainerSprite.ScreenLocation);
                                                }
                                                else
                                                {

                                                    Box causeBox = base.Test_causeBoxes.FirstOrDefault(x => string.IsNullOrEmpty(x.GetText()));
                                                    // make start point the center of the Draggable Box
                                                    _beginPoint = _automation.Controller.ClickOnSprite(base.Test_draggable.ContainerSprite, false, 0, (float)(base.Test_draggable.Width * 0.5), (float)(base.Test_draggable.Height * 0.9), 10);

                                                    // Drop point at the horizontal centre of the first
                                                    // empty cause box, offset below its top edge. A null
                                                    // box throws here and is logged by the outer catch.
                                                    _endPoint = new QuaviTix.Point(causeBox.Location.X + causeBox.Width / 2, causeBox.Location.Y + _endPointDropLocationModifier);

                                                    if (printDebug)
                                                    {
                                                        _logger.Warning("   ---------------Draggable box screen Location " + base.Test_draggable.ContainerSprite.ScreenLocation);
                                                        _logger.Warning("   ---------------Draggable box Height " + base.Test_draggable.ContainerSprite.Height + " ");
                                                        _logger.Warning("   ---------------Draggable box Width " + base.Test_draggable.ContainerSprite.Width + " ");
                                                        _logger.Warning("   ---------------Draggable box endpoint " + _endPoint + " ");
                                                        _logger.Warning("   ---------------Draggable box destination upper left corner " + base.Test_draggable.Location + " ");
                                                        _logger.Warning("   ---------------Draggable box destination height " + base.Test_draggable.Height + " ");
                                                        _logger.Warning("   ---------------Draggable box destination width " + base.Test_draggable.Width + " ");
                                                    }
                                                }
                                            } // _runComplete == false

                                            break;

                                        // Drops the box and counts the cause attempt. The counter
                                        // feeds both the EnhanceableTest lock and the third-try
                                        // condition above.
                                        case 4:
                                            // release mouse
                                            _logger.Info("   --------------- Finished with the drag CAUSE box to location  ", false);
                                            if (printDebug)
                                            {
                                                _logger.Warning("   >>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>> <<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<< ");
                                                _logger.Warning("   >>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>> <<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<< ");
                                                _logger.Warning("   --------------- Draggable box location (upper left corner) " + base.Test_draggable.Location + " ");
                                                _logger.Warning("   --------------- Draggable box endpoint " + _endPoint + " ");
                                                _logger.Warning("\t  --------------- _clickAttempts: [" + _clickAttempts + "]");
                                                _logger.Warning("\t  --------------- _causeClickAttempts: [" + _causeClickAttempts + "]");
                                                _logger.Warning("   >>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>> <<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<< ");
                                                _logger.Warning("   >>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>> <<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<<< ");
                                            }
                                            releaseMouse();
                                            _tmpBool = false;

                                            _causeClickAttempts++;

                                            if (_automation.TestMode == TestModes.EnhanceableTest)
                                            {
                                                // EnhanceableTest keeps the target locked once every
                                                // cause box has been tried, leaving the step at 4.
                                                if (!(_causeClickAttempts < base.Test_causeBoxes.Count()))
                                                {
                                                    _tmpBool = true;
                                                } // end if (!(_causeClickAttempts < base.Test_causeBoxes.Count()))
                                            } // end if (_automation.TestMode == TestModes.EnhanceableTest)

                                            // SimpleTest cycles through tries 1 to 3 and then
                                            // starts again at 1. The cleared _tmpBool makes the
                                            // next call choose a new target and restart at step 0.
                                            if (_automation.TestMode == TestModes.SimpleTest)
                                            {
                                                if (_clickAttempts < 3)
                                                {
                                                    _clickAttempts++;
                                                    _grade4SwitchCount_1 = 1;
                                                }
                                                else
                                                {
                                                    _runComplete = false;
                                                    _tmpBool = false;
                                                    _clickAttempts = 1;
                                                    _grade4SwitchCount_1 = 1;
                                                }
                                            }
                                            break;
                                    } //vend 
                                }
                                #endregion
                            }

                            break;

                        default: break;
                    }

                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Answers the signal question at interaction 3 by clicking a signal word in the passage.
        /// The steps are: 0 releases the mouse, 1 clicks the chosen word once 2000 ms have passed
        /// since _startTime, and 2 releases, counts the try and either loops back or advances the
        /// activity with GoToNextState.
        /// </summary>
        [StateAttribute((int)State.QUESTION_SIGNAL)]
        public new void QuestionSignalState()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.QuestionSignalState();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        // Resets the counters. _runOnce false makes the first pass call
                        // findKeyWord; _startTime is not reset here, because findKeyWord resets it
                        // when it chooses a wrong word.
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            _clickAttempts = 1;

                            _grade4SwitchCount_1 = 0;
                            _tmpBool = false;
                            _audioDone = true;
                            _causeClickAttempts = 0;
                            _effectAttempts = 0;
                            _runOnce = false;
                            break;

                        case 3:
                            if (printDebug)
                            {
                                _logger.Warning("   %%%%%%%%%%%%%%%%%%%% State (" + StateManager.State + "." + StateManager.Interaction + ") %%%%%%%%%%%%%%%%%%%%");
                            }

                            // On the third try the correct word is chosen directly: the second
                            // correct signal if there is more than one, otherwise the first.
                            // _runOnce true keeps findKeyWord from replacing it, and this block
                            // recomputes the point on every call while _clickAttempts is 3.
                            if (_clickAttempts == 3)
                            {
                                //  little different than the other logic, this test will pass if the kid gets one of the corrsignal words
                                if (base.Test_questionData.CorrectSignals.Count() > 1)
                                {
                                    corrSignal = base.Test_questionData.CorrectSignals[1];
                                }
                                else
                                {
                                    corrSignal = base.Test_questionData.CorrectSignals[0];
                                }

                                if (printDebug)
                                {
                                    _logger.Warning("\t====================  Select the correct keyword: " + corrSignal + " \t");
                                }
                                _wordInSentence = _automation.GetCenterOfFirstWordWithin(base.Test_passageText.TextObject, corrSignal) + base.Test_passageText.TextObject.ScreenLocation;
                                _runOnce = true;
                            }

                            // While no word is chosen, findKeyWord runs on every call. It sets
                            // _runOnce only when it finds a word.
                            if (!_runOnce)
                            {
                                findKeyWord();
                            } // end if (!_runOnce)

                            switch (_grade4SwitchCount_1)
                            {
                                // Step 0 releases any held button before the word is clicked.
                                case 0:
                                    if (_automation.Controller.IsMouseButtonPressed(0))
                                    {
                                        releaseMouse();

                                        _grade4SwitchCount_1 = 1;
                                    }
                                    else
                                    {
                                        _grade4SwitchCount_1 = 1;
                                    } // end else
                                    break;
                                case 1:

                                    if (printDebug)
                                    {
                                        _logger.Warning("QUESTION_SIGNAL_STATE_4 ============ Click on the key word\t");
                                        _logger.Warning("\t\t\t============= _ClickAttempts: [" + _clickAttempts + "]\t");
                                    } // end if (printDebug)

                                    // Waits until more than 2000 ms have passed since _startTime;
                                    // findKeyWord resets it each time it picks a wrong word.
                                    if ((_dateTime.Now - _startTime).TotalMilliseconds > 2000)
                                    {
                                        clickOnPoint(_wordInSentence); // this is the signal word "after"
                                        _grade4SwitchCount_1 = 2;
                                    }
                                    break;

                                // SimpleTest trace: tries 1 and 2 click wrong words and try 3 the
                                // correct one, after which _clickAttempts is 4 and the state
                                // advances. In EnhanceableTest one click on the first correct
                                // signal makes _clickAttempts 2, and the state advances at once.
                                case 2:
                                    // release mouse from dragging something to the cause box
                                    releaseMouse();
                                    _grade4SwitchCount_1 = 0;
                                    corrSignal = "";
                                    _tmpBool = false;
                                    _runOnce = false;

                                    _clickAttempts++;

                                    if (_automation.TestMode == TestModes.SimpleTest && _clickAttempts < 4)
                                    {

                                        _grade4SwitchCount_1 = 1;
                                        
                                    } // end if (_automation.TestMode == TestModes.SimpleTest && _clickAttempts < 4)
                                    else
                                    {
                                        // Before advancing, _runOnce true and step 2 keep this
                                        // handler from choosing or clicking another word if it is
                                        // called again.
                                        _runOnce = true;
                                        _grade4SwitchCount_1 = 2;
                                        StateManager.GoToNextState();
                                    }
                                    break;
                            } //vend 

                            break;

                        default: break;
                    }

                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Interaction 0 records the outro checkpoint. At interaction 2 the first call verifies the
        /// flow and posts the result, and later calls go to AutomationLetsGo.
        /// </summary>
        [StateAttribute((int)State.OUTRO)]
        public new void OutroState()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.OutroState();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            break;

                        case 2:
                            if (printDebug) _logger.Warning("   %%%%%%%%%%%%%%%%%%%% State (" + StateManager.State + "." + StateManager.Interaction + ") %%%%%%%%%%%%%%%%%%%%");

                            if (!_posted)
                            {
                                // The recorded checkpoints are checked against the flow registered
                                // in setFlow, starting from _passed, which is true unless changed
                                // earlier.
                                _passed = _automation.VerifyFlowAtEnd(_passed);

                                _posted = true;
                                if (printDebug)
                                    _logger.Info("<><><><><><><><><><> Final state, exiting program - State: (" + StateManager.State + ") Interaction: (" + StateManager.Interaction + ")", false);

                                _logger.Info(" [*][*][*][*][*][*]  Final Result = (" + _passed + "), Dataset = (" + DataSet + "), Test mode: (" + _automation.TestMode.ToString() + "), GradeLevel: (" + Test_allData.GradeLevel + ") [*][*][*][*][*][*]", false);

                                // Posted only once, because _posted is set above, before the log
                                // lines run.
                                _automation.PostFinalResult(_passed);
                            }
                            else
                            {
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

        /// <summary>
        /// Base reward-screen errors are logged with LogActivityError rather than
        /// LogAutomationError as in the other states. Reaching interaction 53 hands control to
        /// AutomationLetsGo.
        /// </summary>
        [StateAttribute((int)State.OUTRO_DONE)]
        public new void RewardScreenState()
        {
            if (_automation.CheckToEndActivity())
                LetsGo();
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

        #endregion

        #region methods


        // Use this to set the flow as required.

        private void setFlow()
        {
            // Each flow key is the state number followed by ".0"; for example, a state numbered 3
            // gives the key "3.0". The value false is what the entry starts with before VerifyFlow
            // records that state's interaction 0.
            _logger.Info(">>>>>>>>>>>>>>>>>>>>>>>> Set Flow <<<<<<<<<<<<<<<<<<<<<<<<<<", false);

            _automation.Flow.Add(((int)State.SPLASH).ToString() + ".0", false);
            _automation.Flow.Add(((int)State.INTRO).ToString() + ".0", false);
            _automation.Flow.Add(((int)State.REVIEW_1).ToString() + ".0", false);
            _automation.Flow.Add(((int)State.REVIEW_2).ToString() + ".0", false);

            _automation.Flow.Add(((int)State.QUESTION_EFFECT).ToString() + ".0", false);
            _automation.Flow.Add(((int)State.QUESTION).ToString() + ".0", false);
            _automation.Flow.Add(((int)State.QUESTION_SIGNAL).ToString() + ".0", false);

            _automation.Flow.Add(((int)State.OUTRO).ToString() + ".0", false);

        }
        /// <summary>
        /// Acts as a two-call toggle. If the left button is down, it releases it and restarts
        /// _startTime. Otherwise it presses the sprite, but only when the sprite is clickable; if
        /// not, nothing happens and a later call tries again.
        /// </summary>
        private void clickOnASprite(ValneRex.Sprites.ISprite btnToClick)
        {
            if (_automation.Controller.IsMouseButtonPressed(0))
            {
                // release the mouse
                if (printDebug) _logger.Warning(" clickOnASprite #=#=#=#=#=#=#=# Release the click for the Sprite #=#=#=#=#=#=#=#\t");

                _automation.Controller.ReleaseMouseButton(0);
                _startTime = _dateTime.Now;

            }
            else
            {
                if (btnToClick.IsClickable)
                {
                    if (printDebug) _logger.Warning(" clickOnASprite #=#=#=#=#=#=#=# Click on the Sprite #=#=#=#=#=#=#=#\t");

                    // click on the current sprite
                    _automation.Controller.ClickOnSprite(btnToClick);
                }
            }
        }
        /// <summary>
        /// Only presses at the point; the caller's next step releases the button through
        /// releaseMouse.
        /// </summary>
        private void clickOnPoint(QuaviTix.Point clickMe)
        {
            if (printDebug) _logger.Warning("clickOnPoint ============ Click on the point... \t");
            _automation.Controller.ClickOnPoint(clickMe);
        }
        /// <summary>
        /// Releases the left button only when the controller reports a click in progress, so
        /// calling it with nothing pressed has no effect.
        /// </summary>
        private void releaseMouse()
        {
            if (_automation.Controller.IsProcessingClick)
            {
                if (printDebug) _logger.Warning("releaseMouse ============ Release mouse click for click on point \t");
                _automation.Controller.ReleaseMouseButton(0, false);
            }
        }
        /// <summary>
        /// Press and release take two calls. The release restarts _startTime and clears _runOnce,
        /// which ends the listen-button step. If Test_listenButton is null, nothing is clicked and
        /// _runOnce stays true, so step 1 keeps calling this.
        /// </summary>
        private void helpButton()
        {
            if (_automation.Controller.IsMouseButtonPressed(0))
            {
                // release the mouse
                _automation.Controller.ReleaseMouseButton(0);
                _startTime = _dateTime.Now;
                _runOnce = false;
            }
            else
            {
                if (base.Test_listenButton != null)
                {
                    if (printDebug)
                    {
                        _logger.Warning("   =================================================================================");
                        _logger.Warning("\t  ############################### click Listen button #############################");
                        _logger.Warning("   =================================================================================");
                    }

                    // click on the current sprite
                    _automation.Controller.ClickOnSprite(base.Test_listenButton);
                }
            }
        }
        /// <summary>
        /// Chooses the signal word for the current try and its screen point, and sets _runOnce so
        /// the choice holds until the click is released.
        /// </summary>
        private void findKeyWord()
        {
            if (printDebug)
                _logger.Warning("findKeyWord ============ Number of correct signal words = " + base.Test_questionData.CorrectSignals.Count() + " \t");

            // EnhanceableTest always uses the first correct signal; an empty list makes the index
            // throw, and the caller's catch logs it.
            if (_automation.TestMode == TestModes.EnhanceableTest)
            {
                // select the first correct signal word, then get the center of first word
                corrSignal = base.Test_questionData.CorrectSignals[0];
                _logger.Info("findKeyWord ============ Use word: " + corrSignal + " \t", false);

                _wordInSentence = _automation.GetCenterOfFirstWordWithin(base.Test_passageText.TextObject, corrSignal) + base.Test_passageText.TextObject.ScreenLocation;
                _runOnce = true;
            }

            // SimpleTest example: with SelectableSignals a, b, c and CorrectSignals c, the first
            // call picks a and the next b. Once every other word is in _wrongSelectableWords,
            // nothing is picked and _runOnce stays false, so the search repeats each call.
            if (_automation.TestMode == TestModes.SimpleTest)
            {
                if (base.Test_questionData.CorrectSignals.Count() > 1)
                {
                    corrSignal = base.Test_questionData.CorrectSignals[1];
                }
                else
                {
                    corrSignal = base.Test_questionData.CorrectSignals[0];
                }

                // Words are compared by their ToString text, both against the correct signal and
                // against the list of words already tried.
                for (int z = 0; z < base.Test_questionData.SelectableSignals.Count(); z++)
                {
                    if (corrSignal != base.Test_questionData.SelectableSignals.ElementAt(z).ToString())
                    {
                        if (!_wrongSelectableWords.Contains(base.Test_questionData.SelectableSignals.ElementAt(z).ToString()))
                        {
                            _testVar = base.Test_questionData.SelectableSignals.ElementAt(z).ToString();

                            _logger.Info("findKeyWord ============ Use word: " + _testVar + " \t", false);

                            _wordInSentence = _automation.GetCenterOfFirstWordWithin(base.Test_passageText.TextObject, _testVar) + base.Test_passageText.TextObject.ScreenLocation;

                            if (printDebug)
                            {
                                _automation.Controller.WhatsUnderPoint(_wordInSentence);
                            }
                            _wrongSelectableWords.Add(_testVar);
                            // Restarts the 2000 ms wait before this word is clicked.
                            _startTime = _dateTime.Now;
                            _runOnce = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Timeout check that acts in two calls: one call finds that ActivityTimeout minutes have
        /// passed since _startTime, logs it and sets _letsGo, and the next call runs LetsGo. It
        /// compares against DateTime.Now, not the injected clock. Because handlers keep resetting
        /// _startTime, the timeout counts from the last reset. For example, 10.5 minutes is logged
        /// as 10.
        /// </summary>
        public void CheckLetsGo() { if (_letsGo) { LetsGo(); } if (_startTime.AddMinutes(_automation.ActivityTimeout) <= DateTime.Now) { int time = (int)((DateTime.Now - _startTime).TotalMinutes); _logger.Error("Activity has been running for " + time + " minutes.  Timed Out."); _letsGo = true; } }

        #endregion
    }
}
