/*
 * Runs the Canciones activity as an automated test by hiding its two state handlers with versions
 * that run the base logic and then act as a scripted user. The constructor registers this instance
 * with the automation object and seeds its flow table with an entry for each state. At interaction
 * 0 of each state the flow is verified. Later interactions call ClickGraphic, which clicks and
 * then releases each entry of test_options in turn, one step per call. Once every option has been
 * handled, the Review state posts the final result once and afterwards hands control back through
 * AutomationLetsGo.
 */
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;

using System;

namespace SelvoVel.Test_Canciones
{
    [AutomationActivityTest]
    [AutomationMode(TestModes.Human, 1)]
    [AutomationMode(TestModes.Minimum, false)]
    [AutomationMode(TestModes.Multi, Language.SPANISH)]
    public class Test_Canciones : SelvoVel.Canciones.Canciones
    {
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Interaction read from StateManager before the base handler runs; it stays -1 until a
        /// state handler first runs.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Guards PostFinalResult so it is sent only once, even though Review interaction 6 can be
        /// entered again.
        /// </summary>
        private bool _posted = false;
        private bool _passed = true;
        /// <summary>
        /// Phase of ClickGraphic: 0 clicks, 1 releases, and 2 means all options are done, so
        /// further calls do nothing.
        /// </summary>
        private int _switchClickGraphic = 0;
        /// <summary>
        /// Number of completed click-and-release pairs, compared against test_options.Count to
        /// decide when the run is finished.
        /// </summary>
        private int _numTimesThrough = 0;
        /// <summary>
        /// Index into test_options of the option to click next; it advances after each release.
        /// </summary>
        private int _indexNumberToUse = 0;

        public Test_Canciones(ActivityDependencies dependencies, IAutomation auto) : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this);
            SetFlow();
            
        }

        [State(1)]
        public new void PlaySong_State()
        {
            // When the automation says the activity should end, the base state is skipped and
            // LetsGo moves on.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    // Captured before the base call, so the switch below uses the interaction that
                    // was current on entry, whatever the base call does to
                    // StateManager.Interaction.
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.PlaySong_State();
                    }
                    catch (Exception ex)
                    {
                        // A product exception marks the test failed and asks for it to end, but
                        // execution still falls through to the switch below.
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, ex.Message));
                        _logger.Error(ex.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                            break;

                        // Interaction 5 of this state runs one phase of the click sequence per
                        // call.
                        case 5:
                            ClickGraphic(_indexNumberToUse);
                            break;

                    }


                }
                catch (Exception ex)
                {
                   
                    // This outer catch covers failures in the test's own steps, such as VerifyFlow
                    // or ClickGraphic, and logs them apart from product exceptions.
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        [State(2)]
        public new void Review_State()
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
                        base.Review_State();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
                            StateManager.State, StateManager.Interaction, ex.Message));
                        _logger.Error(ex.StackTrace);
                        _automation.Passed = false;
                        _automation.EndTest = true;
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                            break;

                        case 6:
                            // All options have been clicked and released. The first pass here
                            // verifies the flow and posts the result, and later passes only hand
                            // control back.
                            if (_numTimesThrough == test_options.Count)
                            {
                                if (!_posted)
                                {
                                    _passed = _automation.VerifyFlowAtEnd(_passed);
                                    _posted = true;
                                    _logger.Info("Final result: " + _passed + " Dataset: " + DataSet);
                                    _automation.PostFinalResult(_passed);
                                }
                                else
                                {
                                    _automation.AutomationLetsGo(this);
                                }
                            }
                            else
                            {
                                // Not finished yet, so the click sequence continues here, as at
                                // PlaySong interaction 5.
                                ClickGraphic(_indexNumberToUse);
                            }
                            break;

                    }


                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, ex.Message, _automation.State));
                    _logger.Error(ex.StackTrace);
                    _automation.Passed = false;
                    _automation.EndTest = true;
                }
            }
        }

        /// <summary>
        /// With two options: call 1 clicks option 0, call 2 releases and moves to index 1, call 3
        /// clicks option 1, and call 4 releases, leaving _numTimesThrough at 2 and the phase at 2.
        /// </summary>
        private void ClickGraphic(int spriteIndex)
        {
            switch(_switchClickGraphic)
            {
                case 0:

                    _automation.Controller.ClickOnSprite(test_options[spriteIndex], true);
                    _switchClickGraphic++;
                    break;

                case 1:

                    _automation.Controller.ReleaseMouseButton(0, false);
                    _numTimesThrough++;
                    // If more options remain, the index advances and the next call clicks again.
                    // Otherwise phase 2 stops any further clicks.
                    if (_numTimesThrough < test_options.Count)
                    {
                        _indexNumberToUse++;
                        _switchClickGraphic = 0;
                    }
                    else
                    {
                        _switchClickGraphic++;
                    }
                    break;

            }
        }

        private void SetFlow()
        {
            // One entry per state handler, each keyed to interaction 0, where that handler calls
            // VerifyFlow; both start as false.
            _automation.Flow.Add(string.Format("{0}.{1}", PlaySong, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", Review, 0), false);
  
        }
    }
}
