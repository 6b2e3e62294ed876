/*
 * Drives the WordChop activity through a scripted run by subclassing it and wrapping each of its
 * state methods. Each override first lets the base activity run its own logic. On interaction 0 it
 * records the state in the automation's flow check, and on one specific interaction per state it
 * hands control to ProcessPage. ProcessPage is a step machine keyed on the automation's State
 * counter: it clicks answer texts, dots, graphics and the check mark, parks the counter at -1
 * after each click, and uses the -1 step to release the mouse and move on. The final steps compare
 * the flow record, post a pass or fail result and call the automation's lets-go, with all waits
 * measured on the injected IDateTime.
 */
using System;
using SelvoVel.WordChop;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.Test_WordChop
{
    /// <summary>
    /// Marked as an automation test; because it inherits the activity, the sprites it clicks
    /// (AnswerTests, DotClickAreas, UnGraphic, FulGraphic, CheckMark) are read from the inherited
    /// members rather than looked up elsewhere.
    /// </summary>
    [AutomationActivityTest]
    public class Test_WordChop : WordChop.WordChop
    {
        /// <summary>
        /// WordChop's state numbers, by the names this test gives them.
        /// </summary>
        private static class States
        {
            /// <summary>
            /// Each constant is taken from the base class's constant of the same name, so the State
            /// attributes and the keys built in SetFlow use the activity's own numbering.
            /// </summary>
            public const int CorrectChop = WordChop.WordChop.CorrectChop;
            public const int CorrectSuffix = WordChop.WordChop.CorrectSuffix;
            public const int Intro = WordChop.WordChop.Intro;
            public const int PrefixMeaning = WordChop.WordChop.PrefixMeaning;
            public const int RightOption = WordChop.WordChop.RightOption;
            public const int SuffixMeaning = WordChop.WordChop.SuffixMeaning;
            public const int WrongChop = WordChop.WordChop.WrongChop;
            public const int WrongOption = WordChop.WordChop.WrongOption;
        }

        /// <summary>
        /// Gives access to the step counter State, the mouse Controller, the Flow table and result
        /// posting used throughout the steps below.
        /// </summary>
        private readonly Lanvania.Automation.IAutomation _automation;
        private readonly ILogger _logger;
        private readonly IDateTime _dateTime;
        /// <summary>
        /// Index into AnswerTests for the text being clicked in steps 100 and 101; step 0 resets it
        /// to 0.
        /// </summary>
        private int _speakerIndex;
        /// <summary>
        /// Time of the last click; steps 101, 201 and 301 wait until 1500 ms have passed since it
        /// on the injected clock.
        /// </summary>
        private DateTime _started = DateTime.Now;
        /// <summary>
        /// Interaction seen on entry to the current handler; stays -1 until the first handler runs.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Overall result; starts true, is replaced by VerifyFlowAtEnd's result in step 8 and set
        /// false there if the end is reached too early.
        /// </summary>
        private bool _passed = true;

        public Test_WordChop(ActivityDependencies dependencies, Lanvania.Automation.IAutomation auto, IDateTime datetime)
            : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            // The automation is given this activity before anything else uses it, and its counter
            // starts at 0 so the first ProcessPage call runs step 0; SetFlow needs _automation
            // assigned first.
            _automation.SetupAutomation(this, true);
            _automation.State = 0;
            _dateTime = datetime;
            SetFlow();
        }

        /// <summary>
        /// Introduction of the activity
        /// </summary>
        [State((int)States.Intro)]
        public void Intro_State()
        {
            // When the automation asks to end the activity, the handler calls LetsGo and skips
            // both the base state logic and the scripted steps.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                // Read before the base method runs, so the switch uses the interaction the handler
                // was entered with, while ProcessPage receives StateManager.Interaction read
                // afterwards.
                _currentInteraction = StateManager.Interaction;
                // Errors from the activity itself are logged as activity errors and do not stop
                // the scripted steps that follow; errors from the automation code fall to the
                // outer catch instead.
                try { base.Intro_State(); }
                catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

                // Interaction 0 marks this state as reached in the flow record; interaction 7 is
                // where this state advances the script.
                switch (_currentInteraction)
                {
                    // Verify results
                    case 0: _automation.VerifyFlow(StateManager.State, _currentInteraction); break;

                    // click on the wrong answer
                    case 7: ProcessPage(StateManager.State, StateManager.Interaction); break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// wrong option state
        /// </summary>
        [State((int)States.WrongOption)]
        public void WrongOption_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                // Same pattern as Intro_State; here interaction 5 is the one that drives
                // ProcessPage.
                _currentInteraction = StateManager.Interaction;
                try { base.WrongOption_State(); }
                catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

                switch (_currentInteraction)
                {
                    case 0: _automation.VerifyFlow(StateManager.State, _currentInteraction); break;

                    // click on the correct answer
                    case 5: ProcessPage(StateManager.State, StateManager.Interaction); break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        [State((int)States.RightOption)]
        public void RightOption_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try { base.RightOption_State(); }
                catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

                // Interaction 10 drives ProcessPage in this state.
                switch (_currentInteraction)
                {
                    case 0: 
                        _automation.VerifyFlow(StateManager.State, _currentInteraction); 
                        break;

                    // click on the wrong prefix
                    case 10: 
                        ProcessPage(StateManager.State, StateManager.Interaction); 
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// wrong word attempet explanation
        /// </summary>
        [State((int)States.WrongChop)]
        public void WrongChop_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try { base.WrongChop_State(); }
                catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

                // Interaction 3 drives ProcessPage in this state.
                switch (_currentInteraction)
                {
                    case 0: _automation.VerifyFlow(StateManager.State, _currentInteraction); break;

                    // click on the correct prefix
                    case 3: ProcessPage(StateManager.State, StateManager.Interaction); break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// correct word attempet explanation
        /// </summary>
        [State((int)States.CorrectChop)]
        public void CorrectChop_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try { base.CorrectChop_State(); }
                catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

                // Interaction 5 drives ProcessPage in this state.
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case 5:
                        ProcessPage(StateManager.State, StateManager.Interaction);
                        break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// prefix meaning
        /// </summary>
        [State((int)States.PrefixMeaning)]
        public void PrefixMeaning_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try { base.PrefixMeaning_State(); }
                catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

                // Interaction 13 drives ProcessPage in this state.
                switch (_currentInteraction)
                {
                    case 0: _automation.VerifyFlow(StateManager.State, _currentInteraction); break;

                    case 13: ProcessPage(StateManager.State, StateManager.Interaction); break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// correct suffix
        /// </summary>
        [State((int)States.CorrectSuffix)]
        public void CorrectSuffix_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try { base.CorrectSuffix_State(); }
                catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

                // Interaction 6 drives ProcessPage in this state.
                switch (_currentInteraction)
                {
                    case 0: _automation.VerifyFlow(StateManager.State, _currentInteraction); break;

                    case 6: ProcessPage(StateManager.State, StateManager.Interaction); break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// suffix meaning
        /// </summary>
        [State((int)States.SuffixMeaning)]
        public void SuffixMeaning_State()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try { base.SuffixMeaning_State(); }
                catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

                // Interaction 16 drives ProcessPage in this state.
                switch (_currentInteraction)
                {
                    case 0: _automation.VerifyFlow(StateManager.State, _currentInteraction); break;

                    case 16: ProcessPage(StateManager.State, StateManager.Interaction); break;
                }
            }
            catch (Exception ex)
            {
                _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Runs one step per call, chosen by _automation.State; the state and interaction arguments
        /// gate the click steps so each click happens only in the activity state it belongs to, and
        /// a gated step that does not match leaves the counter unchanged so it is tried again on
        /// the next call.
        /// </summary>
        private void ProcessPage(int state, int interaction)
        {
            switch (_automation.State)
            {
                // Each click step parks the counter at -1; this step releases the button, calls
                // PreviousState and adds one, which is how the 101, 201 and 301 cases and the
                // steps from 4 to 8 are entered.
                case -1:
                    _automation.Controller.ReleaseMouseButton();
                    _automation.PreviousState();
                    _automation.State++;
                    break;
                // Starts the text walk at index 0; the increment is overwritten, so the counter
                // ends at 100.
                case 0:
                    _speakerIndex = 0;
                    _automation.State++;
                    _automation.State = 100;
                    break;
                case 1:
                    // Runs only when the activity's state number is 1.
                    if (state != 1) break;
                    var wrongSentence = GetWrongSentence();
                    _logger.Info($"Clicking on Wrong answer \"{wrongSentence.GetText()}\"");
                    _automation.Controller.ClickOnSprite(wrongSentence);
                    _started = _dateTime.Now;
                    // Setting 200 just before -1 is what the release step continues from, so the
                    // next step is 201, which clicks the check mark after the wait.
                    _automation.State = 200;
                    _automation.State = -1;
                    break;
                case 2:
                    // The click happens when the state is 2 or the interaction is 10, and is
                    // skipped only if both differ; for example state 5 with interaction 10 still
                    // clicks.
                    if (state != 2 && interaction != 10) break;
                    var rightSentence = GetRightSentence();
                    _logger.Info($"Clicking on Correct answer \"{rightSentence.GetText()}\"");
                    _automation.Controller.ClickOnSprite(rightSentence);
                    _started = _dateTime.Now;
                    // Leads through the release step to 301, which waits 1500 ms and then jumps to
                    // step 3.
                    _automation.State = 300;
                    _automation.State = -1;
                    break;

                case 3:
                    if (state != 3 && interaction != 10) break;
                    // The last dot is clicked as the wrong prefix; an empty DotClickAreas would
                    // throw here and be logged by the handler's outer catch.
                    var dot2 = DotClickAreas[DotClickAreas.Length - 1];
                    _logger.Info($"Clicking on Wrong prefix answer \"{dot2.MediaName}\"");
                    _automation.Controller.ClickOnSprite(dot2);
                    _automation.State = -1;
                    break;

                case 4:
                    if (state != 4) break;
                    // The first dot is clicked as the correct prefix.
                    var dot1 = DotClickAreas[0];
                    _logger.Info($"Clicking on Correct Prefix Dot \"{dot1.MediaName}\"");
                    _automation.Controller.ClickOnSprite(dot1);
                    _automation.State = -1;
                    break;

                case 5:
                    if (state != 5) break;
                    // Steps 4 to 7 each require the exact matching state number and, after the
                    // release step, move on to the next number.
                    var unGraphic = UnGraphic;
                    _logger.Info($"Clicking on UN \"{unGraphic.MediaName}\"");
                    _automation.Controller.ClickOnSprite(unGraphic);
                    _automation.State = -1;
                    break;

                case 6:
                    if (state != 6) break;
                    var dot1a = DotClickAreas[0];
                    _logger.Info($"Clicking on Correct Prefix Dot \"{dot1a.MediaName}\"");
                    _automation.Controller.ClickOnSprite(dot1a);
                    _automation.State = -1;
                    break;

                case 7:
                    if (state != 7) break;
                    var fulGraphic = FulGraphic;
                    _logger.Info($"Clicking on FUL \"{fulGraphic.MediaName}\"");
                    _automation.Controller.ClickOnSprite(fulGraphic);
                    _automation.State = -1;
                    break;

                case 8:
                    // Reached after step 7's click has been released.
                    _passed = _automation.VerifyFlowAtEnd(_passed);

                    // Fails the run when the state is not 8 and the interaction is below 16; for
                    // example state 6 with interaction 13 fails, while state 6 with interaction 16
                    // passes this check.
                    if (state != 8 && interaction < 16)
                    {
                        _logger.Error(
                            $"Made it to LetsGo without making it all the way through the activity - State: {state} Interaction: {interaction} Automation State: {_automation.State}");
                        _passed = false;
                    }
                    _logger.Info($"Final Result: {_passed} Dataset: {DataSet}");
                    // After posting, the counter moves to 9, so the next call hands off to the
                    // following activity.
                    _automation.PostFinalResult(_passed);

                    _automation.State++;
                    break;

                case 9:
                    // Go to next Activity
                    _automation.AutomationLetsGo(this);
                    break;
                case 100:
                    // Clicks AnswerTests[_speakerIndex]; step 101 keeps the index between 0 and
                    // Length-1.
                    _logger.Info($"Clicking on Text {_speakerIndex} \"{AnswerTests[_speakerIndex].GetText()}\"");
                    var prompt = AnswerTests[_speakerIndex];
                    _automation.Controller.ClickOnSprite(prompt);
                    _started = _dateTime.Now;
                    _automation.State = -1;
                    break;
                case 101:
                    // Returns without changing the counter until 1500 ms have passed, so this step
                    // repeats on later calls.
                    if ((_dateTime.Now - _started).TotalMilliseconds < 1500) return;
                    // With three texts, indexes 0, 1 and 2 are clicked in turn; after index 2
                    // (Length-1) the walk ends at step 1, the wrong-answer click. An empty
                    // AnswerTests would already throw in step 100.
                    if (_speakerIndex >= AnswerTests.Length-1)
                        _automation.State = 1;
                    else
                    {
                        _speakerIndex++;
                        _automation.State = 100;
                    }
                    break;
                case 201:
                    if ((_dateTime.Now - _started).TotalMilliseconds < 1500) 
                        break;
                    // Waits the same 1500 ms after the wrong-answer click before confirming with
                    // the check mark.
                    _logger.Info($"Clicking on CheckMark \"{CheckMark.MediaName}\"");
                    _automation.Controller.ClickOnSprite(CheckMark);
                    _started = _dateTime.Now;
                    // Setting 1 just before -1 makes the release step continue at 2, the
                    // right-answer click.
                    _automation.State = 1;
                    _automation.State = -1;
                    break;
                case 301:
                    if ((_dateTime.Now - _started).TotalMilliseconds < 1500) 
                        break;
                    // Jumps straight to the wrong-prefix step without a click of its own.
                    _automation.State = 3;
                    break;
            }
        }

        private IText GetWrongSentence()
        {
            // Picks a text through the inherited Random with Length-1 as argument, while
            // GetRightSentence always takes the element at index Length-1.
            return AnswerTests[Random(AnswerTests.Length-1)];
        }
        private IText GetRightSentence()
        {
            // The last AnswerTests entry is treated as the correct answer.
            return AnswerTests[AnswerTests.Length-1];
        }
        private void SetFlow()
        {
            // Registers one key per state, formatted as the state number, a dot and interaction 0
            // (a state numbered n gives "n.0"), all starting false; these match the VerifyFlow
            // calls each handler makes at interaction 0, so a new state handler needs its key
            // added here too.
            _automation.Flow.Add($@"{(int)States.Intro}.{0}", false);
            _automation.Flow.Add($@"{(int)States.WrongOption}.{0}", false);
            _automation.Flow.Add($@"{(int)States.RightOption}.{0}", false);
            _automation.Flow.Add($@"{(int)States.WrongChop}.{0}", false);
            _automation.Flow.Add($@"{(int)States.CorrectChop}.{0}", false);
            _automation.Flow.Add($@"{(int)States.PrefixMeaning}.{0}", false);
            _automation.Flow.Add($@"{(int)States.CorrectSuffix}.{0}", false);
            _automation.Flow.Add($@"{(int)States.SuffixMeaning}.{0}", false);
        }
    }
}
