/*
 * Drives an automated test of the Songs activity by subclassing it, registering the states the
 * current DataSet is expected to visit, and in each state handler first running the activity's own
 * step and then simulating user input. At state 1, interaction 0 it builds a shuffled list of
 * letters to press. Later interactions alternate one click and one mouse release per call,
 * advancing _letterIndex after each release. States 2 and 3 check that the last pressed letter is
 * grayed, press the next one, and once the list is used up post the result on one call and call
 * AutomationLetsGo on the next.
 */
using SelvoVel.Extensions;
using ValneRex.Attributes;
using SelvoVel.Songs;
using Lanvania.Automation;
using ValneRex.Framework;
using ValneRex.UI;
using System;
using System.Linq;

namespace SelvoVel.Test_Songs
{
    /// <summary>
    /// Subclassing lets the test use the activity's Letters, StateManager, DataSet, RandomFactory
    /// and UtilBar directly and call its state steps.
    /// </summary>
    [AutomationActivityTest()]
    public class Test_Songs : Songs.Songs
    {
        /// <summary>
        /// Filled at state 1, interaction 0; every later press indexes into it, so that step must
        /// run first.
        /// </summary>
        private char[] _letters;

        private readonly IAutomation _automation;
        private readonly ILogger _logger;

        /// <summary>
        /// Read before the activity step runs, so the switch acts on the interaction that was
        /// current on entry.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Index of the next letter to press; it moves only after a release, so after k full
        /// presses it equals k and _letterIndex - 1 names the last pressed letter.
        /// </summary>
        private int _letterIndex = 0;
        /// <summary>
        /// Running verdict, set false by any failed gray check and finally replaced by
        /// VerifyFlowAtEnd's result.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// True when the next call should click, false when it should release; starting true makes
        /// the first action a click.
        /// </summary>
        private bool _isDone = true;

        /// <summary>
        /// Set once the result is posted, so the end branch posts on one call and calls
        /// AutomationLetsGo on the following one.
        /// </summary>
        private bool posted = false;
        

        public Test_Songs(ActivityDependencies dependencies, IAutomation auto) : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);
            // Registers the expected states for this DataSet; see SetFlow.
            SetFlow();
        }
     
        [State(1)]
        public void State1()
        {
            // When the activity should end, the handler only calls LetsGo and skips both the
            // activity step and any simulated input.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    // The activity step has its own try, so an exception there is logged as an
                    // activity error and the simulated input below still runs; the outer catch
                    // logs failures of the automation code.
                    try
                    {
                        PlaySong();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);

                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            UtilBar.LegacyHide(true);
                            // Enumerable.Range('a', 26) yields the ints 97 to 122, cast back to
                            // 'a' through 'z', then shuffled with the activity's RandomFactory.
                            var cList = Enumerable.Range('a', 26).Select(x => (char)x).ToList();
                            cList.Shuffle(RandomFactory);
                            // Ten values made by casting the ints 1 to 10 to char; these are the
                            // keys into Letters for DataSet 6.
                            var nList = Enumerable.Range(1, 10).Select(x => (char)x).ToList();
                            nList.Shuffle(RandomFactory);

                            // DataSet 3 and 7 press all 26 letters, DataSet 6 the ten values, and
                            // every other DataSet the first seven shuffled letters.
                            switch (DataSet)
                            {
                                case 3:
                                case 7:
                                    _letters = cList.ToArray();
                                    break;
                                case 6:
                                    _letters = nList.ToArray();
                                    break;
                                default:
                                    _letters = cList.Take(7).ToArray();
                                    break;
                            }

                            break;
                        case 6:
                            // For DataSet 8 and up, whose flow lists only state 1, the test ends
                            // here in one call without pressing any letter.
                            if (DataSet >= 8)
                            {
                                    _passed = _automation.VerifyFlowAtEnd(_passed);
                                    posted = true;
                                    _logger.Info("Final result: " + _passed + " Dataset: " + DataSet);
                                    _automation.PostFinalResult(_passed);
                                    _automation.AutomationLetsGo(this);                               
                                break;
                            }

                            // Each letter takes two calls: the first presses the sprite for
                            // _letters[_letterIndex], the second releases the button and advances
                            // the index, so index 0 becomes 1 once the first letter is released.
                            if (_isDone)
                            {
                                _automation.Controller.ClickOnSprite(base.Letters[_letters[_letterIndex]]);
                                _isDone = false;
                            }
                            else
                            {
                                _automation.Controller.ReleaseMouseButton();
                                _isDone = true;
                                _letterIndex++;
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
        [State(2)]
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

                    try
                    {
                        LetterSelected();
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
                        case 4:
                            // _letterIndex - 1 is the last fully pressed letter, so this state
                            // must be reached after at least one press in state 1; with index 1
                            // this checks _letters[0]. The check repeats on both the click and the
                            // release call of the next letter.
                            if (!((ValneRex.Sprites.IGrayable)Letters[_letters[_letterIndex - 1]]).IsGrayed)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - Previous clicked letter was NOT grayed (" + _letters[_letterIndex - 1] + "), State = (" + StateManager.State + ")");
                                _passed = false;
                            }

                            // While letters remain, the press and release alternation continues;
                            // once all are released the test finishes over two calls.
                            if (_letterIndex < _letters.Count())
                            {
                                if (_isDone)
                                {
                                    _automation.Controller.ClickOnSprite(base.Letters[_letters[_letterIndex]]);
                                    _isDone = false;
                                }
                                else
                                {
                                    _automation.Controller.ReleaseMouseButton();
                                    _isDone = true;
                                    _letterIndex++;
                                }
                            }
                            else
                            {
                                // The first call after the last letter checks the flow and posts;
                                // the next call, with posted true, hands back control.
                                if (!posted)
                                {
                                    _passed = _automation.VerifyFlowAtEnd(_passed);
                                    posted = true;
                                    _logger.Info("Final result: " + _passed + " Dataset: " + DataSet);
                                    _automation.PostFinalResult(_passed);
                                }
                                else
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

        [State(3)]
        public void State3()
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
                        PlayLetterVideo();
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
                        case 6:
                            // Same gray check as state 2, but here on interaction 6; DataSet 3 is
                            // the one whose flow expects state 3, and it presses all 26 letters.
                            if (!((ValneRex.Sprites.IGrayable)Letters[_letters[_letterIndex - 1]]).IsGrayed)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - Previous clicked letter was NOT grayed (" + _letters[_letterIndex - 1] + "), State = (" + StateManager.State + ")");
                                _passed = false;
                            }

                            if (_letterIndex < _letters.Count())
                            {
                                if (_isDone)
                                {
                                    _automation.Controller.ClickOnSprite(base.Letters[_letters[_letterIndex]]);
                                    _isDone = false;
                                }
                                else
                                {
                                    _automation.Controller.ReleaseMouseButton();
                                    _isDone = true;
                                    _letterIndex++;
                                }
                            }
                            else
                            {
                                if (!posted)
                                {
                                    _passed = _automation.VerifyFlowAtEnd(_passed);
                                    posted = true;
                                    _logger.Info("Final result: " + _passed + " Dataset: " + DataSet);
                                    _automation.PostFinalResult(_passed);
                                }
                                else
                                {
                                    _automation.AutomationLetsGo(this);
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
        /// Adds one "state.0" key per state the current DataSet is expected to reach, each starting
        /// false: DataSet 1 to 2 and 4 to 7 expect states 1 and 2, DataSet 3 expects 1 and 3, and
        /// any value outside 1 to 9 adds nothing.
        /// </summary>
        private void SetFlow()
        {
            if (DataSet >= 1 && DataSet <= 2)
            {
                _automation.Flow.Add(String.Format("{0}.0", 1), false);
                _automation.Flow.Add(String.Format("{0}.0", 2), false);

            }

            if (DataSet == 3)
            {
                _automation.Flow.Add(String.Format("{0}.0", 1), false);
                _automation.Flow.Add(String.Format("{0}.0", 3), false);
            }

            if (DataSet >= 4 && DataSet <= 7)
            {
                _automation.Flow.Add(String.Format("{0}.0", 1), false);
                _automation.Flow.Add(String.Format("{0}.0", 2), false);
            }

            // DataSet 8 and 9 finish early in state 1 at interaction 6, so no letter state is
            // expected.
            if (DataSet >= 8 && DataSet <= 9)
            {
                _automation.Flow.Add(String.Format("{0}.0", 1), false);
            }
        }

       
    }
}
