/*
 * Drives the activity through a scripted test run by overriding each numbered state method of the
 * base activity. Every state method first checks the stop flag and the timeout and records the
 * current interaction. It then runs the base state and, keyed on that interaction, either verifies
 * the flow or performs one step of a mouse action. Most drags are spread over repeated calls,
 * using _automation.State as a shared step counter: press on a sprite, move the pointer, then let
 * go. Fields such as stickyNoteIndex, spellWordCorrect, pickWrongWord and spriteAlreadyDropped
 * carry what the script did in one state to a check made in a later state. _passed collects those
 * checks until State18 posts a single final result.
 */
using System;
using Lanvania.Automation;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;
using ValneRex.UI;

namespace SelvoVel.Test_AnotandoPalabrasFrecuentes
{
    /// <summary>
    /// Nothing in this class reads these attributes. They are metadata for whatever finds and runs
    /// the test, and they give each test mode its own arguments.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.Demo, Common.Language.Espanol, true)]
    [AutomationMode(TestModes.Classroom, 1, true)]
    [AutomationMode(TestModes.Science, false)]

    public class Test_AnotandoPalabrasFrecuentes : SelvoVel.AnotandoPalabrasFrecuentes.AnotandoPalabrasFrecuentes
    {
        /// <summary>
        /// Shared automation service. It holds the flow map filled by SetFlow, the step counter
        /// State that every drag reads and writes, the mouse Controller, and the calls that post
        /// the result and hand control back.
        /// </summary>
        private readonly IAutomation _automation;
        /// <summary>
        /// Taken from the activity dependencies in the constructor, so script messages go to the
        /// same logger the activity uses.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// Reference time for the timeout in CheckLetsGo, the minimum wait in State10 and the click
        /// window in State17. It is set at construction and set again at State9 interaction 3 and
        /// State17 interaction 1.
        /// </summary>
        private DateTime _started;
        /// <summary>
        /// Injected clock. The waits in State10 and State17 read it, and it also sets _started.
        /// </summary>
        private readonly IDateTime _dateTime;
        /// <summary>
        /// Once _letsGo is set, every state method hands control to LetsGo and does nothing else.
        /// </summary>
        private bool _letsGo = false;
        /// <summary>
        /// True from the moment the State11 drag lets go of the word until State11 interaction 2
        /// clears it. State12 reads it to decide whether its dropped state came too early.
        /// </summary>
        private bool spriteAlreadyDropped = false;

        /// <summary>
        /// Holds -1 until the first state call. After that it holds the interaction read at the
        /// start of the latest state call.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Horizontal offset passed with each sticker click in State16. It starts at 0 and becomes
        /// -2, -4 and so on as stickers are placed.
        /// </summary>
        private int xOffSet = 0;
        /// <summary>
        /// Set the first time State18 posts a result. Later exit interactions hand control back
        /// without posting again.
        /// </summary>
        private bool posted = false;
        /// <summary>
        /// Starts true and is only ever set to false, by the expectation checks in States 4, 5, 12,
        /// 14 and 15. State18 then combines it with flow coverage.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Minimum time in milliseconds that State10 keeps repeating its first interaction after
        /// the State9 release.
        /// </summary>
        private int waitTime = 1250;

        /// <summary>
        /// Index of the sticky note being dragged, and also the base index of its dotted box.
        /// State4 interaction 0 raises it by one and State8 interaction 5 sets it back to 0.
        /// </summary>
        private int stickyNoteIndex = 0;    
        /// <summary>
        /// Either 0 or 1. Added to stickyNoteIndex to choose the box the note is dropped on, so 1
        /// means the box to the right of the matching one.
        /// </summary>
        private int stickyNoteOffset = 0;
        /// <summary>
        /// Index into test_myWords of the word dragged into the notebook in State13 or State15.
        /// </summary>
        private int currentWordSelection = 0;
        /// <summary>
        /// What the script expects from its latest sticky-note drop: true for a correct drop, false
        /// for the deliberate wrong one. State4 and State5 compare the state actually reached
        /// against it.
        /// </summary>
        private bool spellWordCorrect = true;
        /// <summary>
        /// Once true, drops go to the matching box instead of the box one to the right. State4 sets
        /// it after a correct answer, and State8 clears it for the next word.
        /// </summary>
        private bool FirstLetterDone = false;
        /// <summary>
        /// True while the first notebook attempt should use a wrong word. State15 interaction 3
        /// sets it to false for good.
        /// </summary>
        private bool pickWrongWord = true;

        /// <summary>
        /// Passes the dependencies to the base activity first. It then captures the clock, the
        /// automation service and the logger, and registers the flow keys before any state runs.
        /// </summary>
        public Test_AnotandoPalabrasFrecuentes(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime)
            : base(dependencies)
        {
            _dateTime = dateTime;
            // Construction time starts the timeout measured by CheckLetsGo until State9 or State17
            // resets it.
            _started = _dateTime.Now;
            _automation = auto;
            _logger = dependencies.Logger;
            // SetupAutomation and SetFlow run before any state method, so the flow keys exist by
            // the time State1 verifies.
            _automation.SetupAutomation(this, true);
            SetFlow();
            // Logs the student's L1 language and the current test mode once, so each run's log
            // shows which configuration it used.
            _logger.Info(string.Format("             @@@@@@@@@@@@@@@  Language = ({0}), TestMode = ({1})  @@@@@@@@@@@@@@",
                Student.L1, _automation.TestMode));
        }

        /// <summary>
        /// Every state method has the same shape. It stops early if the run is over, records the
        /// interaction, runs the base state inside its own try, and then acts on the recorded
        /// interaction. Any error in the script's own part is logged with the automation step,
        /// fails the run and sets _letsGo.
        /// </summary>
        [State(1)]
        public void State1()
        {
            // Checks the stop flag and the timeout before anything else, so a finished or
            // timed-out run never reaches the base state or the script steps.
            CheckLetsGo();
            if (_letsGo)
                return;
            
            try
            {
                // The interaction is captured before the base state runs, so the switch acts on
                // the interaction this call started with.
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.State1();
                }
                catch (Exception ex)
                {
                    // A product exception posts a failure but does not return, so the switch below
                    // still runs in the same call. Later calls stop through _letsGo.
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", 
                        this.StateManager.State, this.StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }
                                    
                // Only interaction 0 and the default case are handled here, so every later
                // interaction in State1 resets the step counter.
                switch (_currentInteraction)
                {
                    case 0:
                        // Marks the "1.0" key registered by SetFlow as visited, which
                        // VerifyFlowAtEnd checks at the end of the run.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // The bar is disabled only while it is showing. On later calls at
                        // interaction 0, if the bar is already hidden, nothing is sent.
                        if(this.UtilBar.IsShowing == true)
                        {
                            _logger.Info("**** DEBUG **** -- Disable the UtilBar!");
                            this.UtilBar.Disable();
                        }
                        break;
                    default:
                        // Any interaction after 0 in State1 resets the drag step counter, so each
                        // later drag sequence starts at step 0.
                        _automation.State = 0;
                        break;
                }
            }
            catch (Exception ex)
            {
                // The format places the exception message at {2} and the automation step at {3}.
                // That matches the argument order, where the message comes before
                // _automation.State.
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", 
                    this.StateManager.State, this.StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                // Posting a failure and setting _letsGo together means the result is reported now
                // and every later state call returns through CheckLetsGo.
                _automation.PostFinalResult(false);
                _letsGo = true;
            }
        }

        /// <summary>
        /// Drags the current sticky note over two interactions. Interaction 10 presses on the note.
        /// Interaction 11 first moves the pointer to a dotted box and, on its next call, lets go.
        /// </summary>
        [State(2)]
        public void State2()
        {
            CheckLetsGo();
            if (_letsGo)
                return;

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.State2();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                        this.StateManager.State, this.StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        // Records the visit to state 2 so the end-of-run flow check counts it.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 10: //Drag One as Window Pops Up
                        // Only step 0 presses. Further calls of interaction 10 while the counter
                        // is 1 or 2 send nothing, so the note is pressed just once.
                        if (_automation.State == 0)
                        {
                            _automation.State++;
                             // Step 0 of a drag presses on the current sticky note. The
                             // interaction 11 case moves the pointer and then lets go.
                             _automation.Controller.ClickOnSprite(test_stickyNotes[stickyNoteIndex], true);
                        }
                        break;

                        // Used below to test the bad spelling of the word.
                    case 11:
                        // With the counter at 1, this call moves the pointer and raises the
                        // counter to 2. The next call of interaction 11 then takes the else branch
                        // and lets go.
                        if(_automation.State == 1)
                        {
                            _automation.State++;

                            // A word longer than one letter is dropped one box to the right on its
                            // first attempt, so the drop is meant to be wrong. FirstLetterDone is
                            // set in State4 after a correct answer, and from then on the drop goes
                            // to the box at stickyNoteIndex.
                            if (test_currWord.Length > 1 && !FirstLetterDone)
                            {
                                stickyNoteOffset = 1;
                                spellWordCorrect = false;
                            }
                            else
                            {
                                spellWordCorrect = true;
                                stickyNoteOffset = 0;
                            }

                            Point p = new Point();
                            // The drop point is the centre of the target box. For a box at (100,
                            // 40) that is 60 wide and 30 high, the point is (130, 55).
                            // stickyNoteIndex + stickyNoteOffset has to stay within
                            // test_dottedBoxes.
                            p.Y = test_dottedBoxes[stickyNoteIndex + stickyNoteOffset].Location.Y + test_dottedBoxes[stickyNoteIndex + stickyNoteOffset].Height / 2.0;
                            p.X = test_dottedBoxes[stickyNoteIndex + stickyNoteOffset].Location.X + test_dottedBoxes[stickyNoteIndex + stickyNoteOffset].Width / 2.0;
                            // Moving the pointer while the button is still held is what carries
                            // the note across. The button itself is let go in a later call.
                            _automation.Controller.SetMousePosition(p);
                        }
                        else
                        {
                            // On any step other than 1 the button is let go and the counter reset,
                            // and this also catches a stray state.
                            _automation.State = 0;
                            // Button 0 is the button pressed by ClickOnSprite. Setting the counter
                            // back to 0 first lets the next drag start with a press.
                            _automation.Controller.ReleaseMouseButton(0, false);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    this.StateManager.State, this.StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.PostFinalResult(false);
                _letsGo = true;
            }
        }

        /// <summary>
        /// Performs a complete drag inside interaction 1 as it repeats. The counter goes from 0
        /// (press) to 1 (move) to 2 (let go), and then back to 0.
        /// </summary>
        [State(3)]
        public void State3()
        {
            CheckLetsGo();
            if (_letsGo)
                return;

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.State3();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                        this.StateManager.State, this.StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        // Records the visit to state 3 for the end-of-run flow check.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 1: //Drag One as Window Pops Up (0,0 offset)  spelling the word incorrectly first
                        if (_automation.State == 0)
                        {
                            _automation.State++;
                            // Presses and holds on the current note. The step counter was raised
                            // just before, so the next call moves the pointer.
                            _automation.Controller.ClickOnSprite(test_stickyNotes[stickyNoteIndex], true);
                        }
                        else if (_automation.State == 1)
                        {
                            _automation.State++;

                            // The same wrong-first rule as State2. For a three-letter word before
                            // FirstLetterDone, note 0 is dropped on box 1. For a one-letter word
                            // it goes straight to box 0.
                            if (test_currWord.Length > 1 && !FirstLetterDone)
                            {
                                stickyNoteOffset = 1;
                                spellWordCorrect = false;
                            }
                            else
                            {
                                spellWordCorrect = true;
                                stickyNoteOffset = 0;
                            }

                            Point p = new Point();
                            // The note index plus the offset must fall inside test_dottedBoxes.
                            // For the last note of a word, an offset of 1 needs one more box after
                            // it.
                            p.Y = test_dottedBoxes[stickyNoteIndex + stickyNoteOffset].Location.Y + test_dottedBoxes[stickyNoteIndex + stickyNoteOffset].Height / 2.0;
                            p.X = test_dottedBoxes[stickyNoteIndex + stickyNoteOffset].Location.X + test_dottedBoxes[stickyNoteIndex + stickyNoteOffset].Width / 2.0;
                            _automation.Controller.SetMousePosition(p);
                        }
                        else if (_automation.State == 2)
                        {
                            _automation.State = 0;
                            // Lets go at the target box and returns the counter to 0, so the next
                            // drag in this or another state starts with a press.
                            _automation.Controller.ReleaseMouseButton(0, false);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    this.StateManager.State, this.StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.PostFinalResult(false);
                _letsGo = true;
            }
        }

        /// <summary>
        /// Handles the state reached after a correct drop. At interaction 0 it advances to the next
        /// note, marks the first letter done, and checks the drop against spellWordCorrect.
        /// </summary>
        [State(4)]
        public void State4()
        {
            CheckLetsGo();
            if (_letsGo)
                return;

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.State4();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                        this.StateManager.State, this.StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        // Records the visit to state 4 before the index and flag are changed.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        stickyNoteIndex++;
                        // From here on the wrong-first rule no longer applies, so the remaining
                        // notes of this word are dropped on their matching boxes.
                        FirstLetterDone = true;

                        // State4 is taken as the correct-answer state, so reaching it after an
                        // intended misspelling fails the run. stickyNoteIndex advances to the next
                        // note whatever the outcome.
                        if(!spellWordCorrect)
                        {
                            // Logs the word that was placed, then clears _passed. The run keeps
                            // going, and the failure is only reported when State18 posts.
                            _logger.Error(@"**AUTOMATION TEST FAILED** - In Correct Answer state spelling the word incorrectly - (" + test_currWord + ")");
                            _passed = false;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    this.StateManager.State, this.StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.PostFinalResult(false);
                _letsGo = true;
            }
        }

        /// <summary>
        /// Handles the state reached after a wrong drop. Interaction 0 checks that a wrong drop was
        /// intended, and interaction 1 drags the note again as a three-step press, move and let go.
        /// </summary>
        [State(5)]
        public void State5()
        {
            CheckLetsGo();
            if (_letsGo)
                return;

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.State5();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                        this.StateManager.State, this.StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        // Records the visit to state 5 before the wrong-answer check.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // State5 is taken as the wrong-answer state, so reaching it after a
                        // correct drop fails the run.
                        if(spellWordCorrect)
                        {
                            _logger.Error(@"**AUTOMATION TEST FAILED** - In Wrong Answer state spelling the word correctly - (" + test_currWord + ")");
                            // Clears _passed without stopping the run. The failure shows in the
                            // final result posted by State18.
                            _passed = false;
                        }
                        break;
                    case 1: //Drag One
                        // Starts the retry drag. The note pressed is still at stickyNoteIndex,
                        // because only State4 advances it.
                        if (_automation.State == 0)
                        {
                            _automation.State++;
                            // Presses on the same note that went to the wrong box, so the retry
                            // moves that note again.
                            _automation.Controller.ClickOnSprite(test_stickyNotes[stickyNoteIndex], true);
                        }
                        else if (_automation.State == 1)
                        {
                            _automation.State++;
                            // This branch sets spellWordCorrect only to false and never back to
                            // true. A drop made here after FirstLetterDone keeps whatever value an
                            // earlier step left.
                            if (test_currWord.Length > 1 && !FirstLetterDone)
                            {
                                stickyNoteOffset = 1;
                                spellWordCorrect = false;
                            }
                            else
                                stickyNoteOffset = 0;
                            // With the offset at 0, the pointer goes to the centre of the matching
                            // box. With 1, it goes to the box to its right.
                            Point p = new Point();
                            p.Y = test_dottedBoxes[stickyNoteIndex + stickyNoteOffset].Location.Y + test_dottedBoxes[stickyNoteIndex + stickyNoteOffset].Height / 2.0;
                            p.X = test_dottedBoxes[stickyNoteIndex + stickyNoteOffset].Location.X + test_dottedBoxes[stickyNoteIndex + stickyNoteOffset].Width / 2.0;
                            _automation.Controller.SetMousePosition(p);
                        }
                        else if (_automation.State == 2)
                        {
                            // Lets go and resets the counter, so another retry in this state
                            // starts with a fresh press.
                            _automation.State = 0;
                            _automation.Controller.ReleaseMouseButton(0, false);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    this.StateManager.State, this.StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.PostFinalResult(false);
                _letsGo = true;
            }
        }

        /// <summary>
        /// Drags the current note during interaction 5, always onto its own box, in the same three
        /// steps as the other drags.
        /// </summary>
        [State(6)]
        public void State6()
        {
            CheckLetsGo();
            if (_letsGo)
                return;

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.State6();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                        this.StateManager.State, this.StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        // Records the visit to state 6 for the end-of-run flow check.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 5: //Drag One as Window Pops Up
                        if (_automation.State == 0)
                        {
                            _automation.State++;
                            // Step 0 presses and holds on the note at stickyNoteIndex.
                            _automation.Controller.ClickOnSprite(test_stickyNotes[stickyNoteIndex], true);                            
                        }
                        else if (_automation.State == 1)
                        {
                            _automation.State++;
                            // This drop is always made on the matching box, so the correct-answer
                            // check in State4 expects it to be right.
                            spellWordCorrect = true;
                            stickyNoteOffset = 0;
                            Point p = new Point();
                            // With the offset fixed at 0, the drop point is the centre of box
                            // stickyNoteIndex. A box at (20, 300) that is 80 by 40 gives (60,
                            // 320).
                            p.Y = test_dottedBoxes[stickyNoteIndex + stickyNoteOffset].Location.Y + test_dottedBoxes[stickyNoteIndex + stickyNoteOffset].Height / 2.0;
                            p.X = test_dottedBoxes[stickyNoteIndex + stickyNoteOffset].Location.X + test_dottedBoxes[stickyNoteIndex + stickyNoteOffset].Width / 2.0;
                            _automation.Controller.SetMousePosition(p);
                        }
                        else if (_automation.State == 2)
                        {
                            // The release is the third call of interaction 5. Resetting the
                            // counter first lets the next drag begin at step 0.
                            _automation.State = 0;
                            _automation.Controller.ReleaseMouseButton(0, false);                       
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    this.StateManager.State, this.StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.PostFinalResult(false);
                _letsGo = true;
            }
        }

        /// <summary>
        /// Only records the flow visit. Every other interaction of state 7 is left entirely to the
        /// base state.
        /// </summary>
        [State(7)]
        public void State7()
        {
            CheckLetsGo();
            if (_letsGo)
                return;

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.State7();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                        this.StateManager.State, this.StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        // Records the visit to state 7 for the end-of-run flow check.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    this.StateManager.State, this.StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.PostFinalResult(false);
                _letsGo = true;
            }
        }

        /// <summary>
        /// Prepares for the next word at interaction 5 and presses or lets go on the record sprite,
        /// depending on the button state.
        /// </summary>
        [State(8)]
        public void State8()
        {
            CheckLetsGo();
            if (_letsGo)
                return;

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.State8();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                        this.StateManager.State, this.StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }
                
                switch (_currentInteraction)
                {
                    case 0:
                        // Records the visit to state 8 for the end-of-run flow check.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    // Resetting the index and flag here restarts the drop sequence at the first
                    // note. The next word is then misspelled first again before it is placed
                    // correctly.
                    case 5: //Drag One as Window Pops Up (0,0 offset) after the second word's to test that you can drag the words with the same letter to other dotted lines
                        stickyNoteIndex = 0;
                        // Clearing this flag is what makes the first drop of the next word go to
                        // the box on the right again.
                        FirstLetterDone = false;
                        // Each call either presses on the record sprite or lets go, so the press
                        // and the release come in turns while this interaction repeats.
                        if (!_automation.Controller.IsMouseButtonPressed(0))
                        {
                            // Presses on test_recordNormal only when button 0 is not already held,
                            // so repeated calls do not stack presses.
                            _automation.Controller.ClickOnSprite(test_recordNormal, true);
                        }
                        else
                        {
                            // Lets go when the button is already held. On the following call, the
                            // button state causes another press.
                            _automation.Controller.ReleaseMouseButton(0,false);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    this.StateManager.State, this.StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.PostFinalResult(false);
                _letsGo = true;
            }
        }

        /// <summary>
        /// Clicks the stop sprite at interaction 1 and lets go at interaction 3. The clock is
        /// restarted at that moment for the wait in State10.
        /// </summary>
        [State(9)]
        public void State9()
        {
            CheckLetsGo();
            if (_letsGo)
                return;

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.State9();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                        this.StateManager.State, this.StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        // Records the visit to state 9 for the end-of-run flow check.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 1:
                        // Presses on the stop sprite. The button stays held until interaction 3
                        // lets go of it.
                        _automation.Controller.ClickOnSprite(test_stopNormal, true);
                        break;
                    case 3:
                        // Restarting the clock here sets the point from which State10 measures its
                        // minimum wait.
                        _started = _dateTime.Now;
                        // Lets go of the button pressed at interaction 1. The clock has just been
                        // reset, so the State10 wait counts from this release.
                        _automation.Controller.ReleaseMouseButton(0, false);
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    this.StateManager.State, this.StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.PostFinalResult(false);
                _letsGo = true;
            }
        }

        /// <summary>
        /// Holds interaction 0 for a minimum time after State9 by repeating it. Interaction 5 is
        /// listed but takes no script action.
        /// </summary>
        [State(10)]
        public void State10()
        {
            CheckLetsGo();
            if (_letsGo)
                return;

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.State10();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                        this.StateManager.State, this.StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        // Marks "10.0" visited. This runs on each repeated call, not only the
                        // first.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // The state-10 check repeats until at least waitTime ms (1250) have passed
                        // since State9 interaction 3. That wait also pushes back the activity
                        // timeout.
                        if ((_dateTime.Now - _started).TotalMilliseconds < waitTime)
                        {
                            // Asks the state manager to run this interaction again, so State10 is
                            // called once more before moving on. At 400 ms elapsed it repeats, and
                            // at 1300 ms it does not.
                            StateManager.RepeatInteraction();
                        }
                        break;
                    // No script action is taken for interaction 5, so only the base state runs
                    // there.
                    case 5:
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    this.StateManager.State, this.StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.PostFinalResult(false);
                _letsGo = true;
            }
        }

        /// <summary>
        /// Drags the target word into the blank of the sentence at interaction 6. Interaction 2
        /// arms a new drag, and interaction 5 lets go of any held button.
        /// </summary>
        [State(11)]
        public void State11()
        {
            CheckLetsGo();
            if (_letsGo)
                return;

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.State11();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                        this.StateManager.State, this.StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        // Records the visit to state 11 for the end-of-run flow check.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 2: // Mouse moving the left to right as click back to center occurs 
                        // Clearing the flag here lets interaction 6 press on the word again for
                        // the next sentence.
                        spriteAlreadyDropped = false;
                        break;
                    case 5:
                        // Lets go only when button 0 is actually held, so the call does nothing
                        // when no drag is in progress.
                        if(_automation.Controller.IsMouseButtonPressed(0))
                        {
                            _automation.Controller.ReleaseMouseButton(0, false);
                        }
                        break;
                    case 6: // click on the word and drag it into the center line of the sentence...
                        // spriteAlreadyDropped stops a second drag once the word is placed. It is
                        // cleared at interaction 2 so that every new sentence gets one drag.
                        if (_automation.State == 0 && !spriteAlreadyDropped)
                        {
                            _automation.State++;
                            // Presses on the target word. With spriteAlreadyDropped true, step 0
                            // is skipped and nothing is pressed.
                            _automation.Controller.ClickOnSprite(test_targetWord, true);

                        }
                        else if (_automation.State == 1)
                        {
                            _automation.State++;
                            Point p = new Point();
                            // The X coordinate sits half a unit to the right of the left edge of
                            // the blank, inside the sentence, and Y is the sentence's vertical
                            // centre.
                            p.X = test_blankSentence.X + test_blankLoc.X +  0.5;
                            // For a sentence at Y 200 that is 60 high, the drop Y is 230. X is the
                            // sentence X plus the blank's X plus 0.5.
                            p.Y = test_blankSentence.Y + test_blankSentence.Height / 2.0;
                            // The pointer moves while the button is held, which carries the word
                            // to the blank. The release comes on the next call.
                            _automation.Controller.SetMousePosition(p);
                        }
                        else if (_automation.State == 2)
                        {
                            _automation.State = 0;
                            // The flag is set before the release, so State12, which checks it,
                            // sees the drop as done.
                            spriteAlreadyDropped = true;
                            _automation.Controller.ReleaseMouseButton(0, false);                            
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    this.StateManager.State, this.StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.PostFinalResult(false);
                _letsGo = true;
            }
        }

        /// <summary>
        /// Checks at interaction 0 that the dropped state was reached only after this script let go
        /// of the word.
        /// </summary>
        [State(12)]
        public void State12()
        {
            CheckLetsGo();
            if (_letsGo)
                return;

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.State12();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                        this.StateManager.State, this.StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        // Records the visit to state 12 before the drop check.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // State12 is taken as the dropped state, so reaching it before this
                        // script's release fails the run.
                        if (!spriteAlreadyDropped)
                        {
                            // Logs the current word and clears _passed. The run continues, and the
                            // failure shows in the final result.
                            _logger.Error(@"**AUTOMATION TEST FAILED** - Word was not dropped yet, but code is in the dropped state 12 - (" + test_currWord + ")");
                            _passed = false;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    this.StateManager.State, this.StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.PostFinalResult(false);
                _letsGo = true;
            }
        }

        /// <summary>
        /// Drags a word from test_myWords to the centre of the open notebook at interaction 4, in
        /// three steps.
        /// </summary>
        [State(13)]
        public void State13()
        {
            CheckLetsGo();
            if (_letsGo)
                return;

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.State13();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                        this.StateManager.State, this.StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        // Records the visit to state 13 for the end-of-run flow check.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 4: // Opening open the notebook with the jumbled words...
                        if (_automation.State == 0)
                        {
                            _automation.State++;

                            // On the first attempt a word other than the correct one (test_wordNum
                            // - 1) is chosen. When the correct index is 0 the next index is used,
                            // and otherwise the one before it. For test_wordNum 3 that gives index
                            // 1 instead of 2.
                            if (pickWrongWord)
                            {
                                // Don't pick the first word it will be correct...
                                if (test_wordNum - 1 == 0)
                                {
                                    // With test_wordNum 1, the correct index is 0, so index 1 is
                                    // chosen. test_myWords then needs at least two entries.
                                    currentWordSelection = test_wordNum;
                                }
                                else
                                {
                                    // Any test_wordNum above 1 picks the word just before the
                                    // correct one. For 2, that is index 0 instead of 1.
                                    currentWordSelection = (test_wordNum - 2);
                                }
                            }
                            else
                            {
                                // After the wrong attempt has been checked, this path picks the
                                // correct index, test_wordNum - 1.
                                currentWordSelection = test_wordNum - 1;
                            }

                            // Presses on the word's ParentSprite, not on the word object itself,
                            // and holds the button for the drag.
                            _automation.Controller.ClickOnSprite(test_myWords[currentWordSelection].ParentSprite, true);
                        }
                        else if (_automation.State == 1)
                        {
                            _automation.State++;

                            Point p = new Point();
                            // The drop point is the notebook's centre. A notebook at X 200 that is
                            // 300 wide gives X 350, and Y is worked out the same way.
                            p.X = test_notebookOpen2.X + test_notebookOpen2.Width * 0.5;
                            p.Y = test_notebookOpen2.Y + test_notebookOpen2.Height * 0.5;
                            _automation.Controller.SetMousePosition(p);
                        }
                        else if (_automation.State == 2)
                        {
                            _automation.State = 0;
                            // Lets go over the notebook and resets the counter, so State15 can
                            // start its own drag at step 0.
                            _automation.Controller.ReleaseMouseButton(0, false);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    this.StateManager.State, this.StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.PostFinalResult(false);
                _letsGo = true;
            }
        }

        /// <summary>
        /// Checks at interaction 0 that the correct-word state was not reached while the script was
        /// still trying a wrong word.
        /// </summary>
        [State(14)]
        public void State14()
        {
            CheckLetsGo();
            if (_letsGo)
                return;

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.State14();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                        this.StateManager.State, this.StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        // Records the visit to state 14 before the correct-word check.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // State14 is taken as the correct-word state, so reaching it while the
                        // wrong word is being tried fails the run.
                        if (pickWrongWord)
                        {
                            // Logs the current word and clears _passed. The result is posted
                            // later, in State18.
                            _logger.Error(@"**AUTOMATION TEST FAILED** - In Correct Word State 14 when wrong word was selected - (" + test_currWord + ")");
                            _passed = false;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    this.StateManager.State, this.StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.PostFinalResult(false);
                _letsGo = true;
            }
        }

        /// <summary>
        /// Checks the wrong-word outcome at interaction 3 and then retries with the correct word at
        /// interaction 4, using the same three-step drag as State13.
        /// </summary>
        [State(15)]
        public void State15()
        {
            CheckLetsGo();
            if (_letsGo)
                return;

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.State15();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                        this.StateManager.State, this.StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        // Records the visit to state 15 for the end-of-run flow check.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        // Reaching this state after a correct pick means the correct word was
                        // rejected, so the run is marked failed.
                        if (!pickWrongWord)
                        {
                            _logger.Error(@"**AUTOMATION TEST FAILED** - In Wrong Word State 15 when correct word was selected - (" + test_currWord + ")");
                            _passed = false;
                        }
                        // After the one wrong-word attempt is checked, every later attempt picks
                        // the correct word.
                        pickWrongWord = false;
                        break;
                    case 4: // Opening open the notebook with the jumbled words...
                        if (_automation.State == 0)
                        {
                            _automation.State++;                            
                            // This retry always drags the correct word, index test_wordNum - 1.
                            currentWordSelection = test_wordNum - 1;
                            // Presses on the correct word's ParentSprite. A test_wordNum of 3
                            // gives index 2.
                            _automation.Controller.ClickOnSprite(test_myWords[currentWordSelection].ParentSprite, true);
                        }
                        else if (_automation.State == 1)
                        {
                            _automation.State++;

                            Point p = new Point();
                            // The drop point is the centre of the open notebook, the same point
                            // State13 uses.
                            p.X = test_notebookOpen2.X + test_notebookOpen2.Width * 0.5;
                            p.Y = test_notebookOpen2.Y + test_notebookOpen2.Height * 0.5;
                            _automation.Controller.SetMousePosition(p);
                        }
                        else if (_automation.State == 2)
                        {
                            // Lets go over the notebook and resets the counter for the next drag.
                            _automation.State = 0;
                            _automation.Controller.ReleaseMouseButton(0, false);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    this.StateManager.State, this.StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.PostFinalResult(false);
                _letsGo = true;
            }
        }

        /// <summary>
        /// Clicks the sticker chosen by DataSet at interaction 4, pressing on one call and letting
        /// go on the next.
        /// </summary>
        [State(16)]
        public void State16()
        {
            CheckLetsGo();
            if (_letsGo)
                return;

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.State16();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                        this.StateManager.State, this.StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        // Records the visit to state 16 for the end-of-run flow check.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 4: // bagToEmblem...
                        if (_automation.State == 0)
                        {
                            _automation.State++;
                            // Zero is only a starting value. Every branch below replaces it before
                            // the click.
                            int sticker = 0;
                            // Sticker index for DataSet from 1 up, repeating every 6. DataSet 4
                            // gives 3, DataSet 12 gives 5, and DataSet 13 gives 0. A DataSet of 0
                            // or less gives a negative index.
                            if (DataSet <= 6)
                                sticker = DataSet-1;
                            else if ((DataSet % 6) == 0)
                                sticker = 5;
                            else
                                sticker = (DataSet % 6) - 1;

                            // Presses on the chosen sticker and passes 0 and the current xOffSet
                            // as the last two arguments. On the first sticker xOffSet is 0, and on
                            // the second it is -2.
                            _automation.Controller.ClickOnSprite(test_stickers[sticker], true, 0, xOffSet);
                        }
                        else if (_automation.State == 1)
                        {
                            // Resetting the counter lets the next sticker click start with a
                            // press.
                            _automation.State = 0;
                            // The horizontal click offset grows 2 more negative after each
                            // sticker, so a repeat click lands at a different spot.
                            xOffSet-=2;
                            _automation.Controller.ReleaseMouseButton(0, false);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    this.StateManager.State, this.StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.PostFinalResult(false);
                _letsGo = true;
            }
        }

        /// <summary>
        /// Restarts the clock at interaction 1. At interaction 2 it sends a click or a release only
        /// within a half-second window about ten seconds later.
        /// </summary>
        [State(17)]
        public void State17()
        {
            CheckLetsGo();
            if (_letsGo)
                return;

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.State17();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                        this.StateManager.State, this.StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        // Records the visit to state 17 for the end-of-run flow check.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 1:
                        // Resetting _started here also restarts the timeout that CheckLetsGo
                        // measures.
                        _started = _dateTime.Now;
                        break;
                    case 2:
                        // A click is sent only in the window between 10 and 10.5 seconds after
                        // interaction 1. It releases a click already in progress, and otherwise it
                        // clicks the centre of the sticker background.
                        if ((_dateTime.Now - _started).TotalMilliseconds > 10000 && (_dateTime.Now - _started).TotalMilliseconds < 10500)
                        {
                            // At 10.2 s with no click in progress, the centre is clicked. A later
                            // call still inside the window lets go of that click instead.
                            if (_automation.Controller.IsProcessingClick)
                                _automation.Controller.ReleaseMouseButton(0, true);
                            else
                                _automation.Controller.ClickOnPoint(this.test_StickerBgCenter);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    this.StateManager.State, this.StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.PostFinalResult(false);
                _letsGo = true;
            }
        }

        /// <summary>
        /// Posts the final result once at the exit interaction. Every later call of that
        /// interaction hands control back to the activity.
        /// </summary>
        [State(18)]
        public void State18()
        {
            CheckLetsGo();
            if (_letsGo)
                return;

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.State18();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                        this.StateManager.State, this.StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }

                switch (_currentInteraction)
                {
                    case 0:
                        // Records the visit to state 18. This visit must happen before interaction
                        // 3 so the end check counts it.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 3: // The Exit Interaction..

                        // To post the results ONLY once.
                        if (!posted)
                        {
                            // Flow coverage is folded in here, so a state that was never reached
                            // can turn a passing run into a failure.
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            // Logs the combined result together with the DataSet that was run.
                            _logger.Info("Final result: " + _passed + " Dataset: " + DataSet);
                            posted = true;
                            // Posts the result, which now combines the script's own checks with
                            // flow coverage.
                            _automation.PostFinalResult(_passed);
                        }
                        else
                        {
                            // Once the result is posted, later exit calls hand control back
                            // through AutomationLetsGo instead of posting again.
                            _automation.AutomationLetsGo(this);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                    this.StateManager.State, this.StateManager.Interaction, ex.Message, _automation.State));
                _logger.Error(ex.StackTrace);
                _automation.PostFinalResult(false);
                _letsGo = true;
            }
        }

        /// <summary>
        /// Called first by every state method. Once the flag is set, it hands control back through
        /// LetsGo. It also sets the flag when the activity timeout in minutes has passed.
        /// </summary>
        public void CheckLetsGo()
        {
            // The flag is acted on before the timeout check, so a timeout found here only hands
            // control back on the next state call, and this call still returns early through the
            // caller's _letsGo test.
            if (_letsGo)
                this.LetsGo();
            // The timeout is measured from _started, which State9 and State17 also reset, so the
            // limit counts from the last of those resets and not only from construction. This
            // check uses DateTime.Now while the rest of the class uses the injected _dateTime.
            if (_started.AddMinutes(_automation.ActivityTimeout) <= DateTime.Now)
            {
                // The cast truncates the elapsed minutes, so a run of 30.9 minutes is logged as
                // 30.
                int minutes = (int)(DateTime.Now - _started).TotalMinutes;
                _logger.Error("Activity has been running for " + minutes + " minutes.  Timed Out.");
                // Setting the flag makes the calling state method return at once. The next state
                // call then hands control back through LetsGo.
                _letsGo = true;
            }
        }

        /// <summary>
        /// Registers one flow key per state, 1 to 18, each starting as not visited. Every state
        /// method here calls VerifyFlow at its interaction 0.
        /// </summary>
        private void SetFlow()
        {
            // Each key "N.0" marks interaction 0 of state N, starting unvisited. VerifyFlow is
            // called at interaction 0 of each state and VerifyFlowAtEnd checks the keys at the
            // end.
            _automation.Flow.Add(string.Format("{0}.0", 1), false);
            // string.Format("{0}.0", 2) gives the key "2.0", the same form VerifyFlow receives as
            // state 2 with interaction 0.
            _automation.Flow.Add(string.Format("{0}.0", 2), false);
            _automation.Flow.Add(string.Format("{0}.0", 3), false);
            _automation.Flow.Add(string.Format("{0}.0", 4), false);
            _automation.Flow.Add(string.Format("{0}.0", 5), false);
            _automation.Flow.Add(string.Format("{0}.0", 6), false);
            _automation.Flow.Add(string.Format("{0}.0", 7), false);
            _automation.Flow.Add(string.Format("{0}.0", 8), false);
            _automation.Flow.Add(string.Format("{0}.0", 9), false);
            _automation.Flow.Add(string.Format("{0}.0", 10), false);
            _automation.Flow.Add(string.Format("{0}.0", 11), false);
            _automation.Flow.Add(string.Format("{0}.0", 12), false);
            _automation.Flow.Add(string.Format("{0}.0", 13), false);
            _automation.Flow.Add(string.Format("{0}.0", 14), false);
            _automation.Flow.Add(string.Format("{0}.0", 15), false);
            _automation.Flow.Add(string.Format("{0}.0", 16), false);
            _automation.Flow.Add(string.Format("{0}.0", 17), false);
            // State18 is the last key. A state method added to this class needs a matching key
            // here to be counted by VerifyFlowAtEnd.
            _automation.Flow.Add(string.Format("{0}.0", 18), false);
        }
    }
}
