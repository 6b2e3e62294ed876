/*
 * Connects the avatar customization activity to automation. In its intro state it runs the
 * activity's intro step and logs which intro interaction is current.
 */
using SelvoVel.AvatarCustomization;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;
using System;

namespace SelvoVel.Test_AvatarCustomization
{
    public class Test_AvatarCustomization : Activities.AvatarCustomization.AvatarCustomization
    {
        private IAutomation _automation;
        private ICameras _cameras;
        private ILogger _logger;
        /// <summary>
        /// Interaction read at the start of IntroState1; stays -1 until that state first runs.
        /// </summary>
        private int _currentInteraction = -1;

        public Test_AvatarCustomization(ActivityDependencies dependencies, ICameras cameras, IAutomation automation)
            : base(dependencies, cameras)
        {
            _cameras = cameras;
            _automation = automation;
            _logger = dependencies.Logger;

            _automation.SetupAutomation(this, true);
        }

        #region State Machine

        //This is Intro_State, Interaction 0
        [State(1)]
        public void IntroState1()
        {
            // When automation asks to end, LetsGo runs and the intro step is skipped entirely.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {

                    // Read before Intro_State runs, so the log below reflects the interaction on
                    // entry even if the step advances it.
                    _currentInteraction = StateManager.Interaction;
                    // Errors from the intro step itself are logged as activity errors and do not
                    // stop the logging below. Errors outside it reach the outer catch and are
                    // logged as automation errors.
                    try
                    {
                        Intro_State();
                    }
                    catch (Exception exc)
                    {
                        _automation.LogActivityError(exc, StateManager.State, StateManager.Interaction);
                    }

                    // Only interactions 0 and 1 write an info line; any other interaction logs
                    // nothing.
                    switch (_currentInteraction)
                    {
                        case 0:
                            _logger.Info("@@@@ INFO @@@@ - Load Splash Screen", false);
                            break;
                        case 1:
                            _logger.Info("@@@@ INFO @@@@ - Load Scene", false);
                            break;
                        default:
                            break;
                    }

                }
                catch (Exception exc)
                {
                    _automation.LogAutomationError(exc, StateManager.State, StateManager.Interaction);
                }
            }
        }

        #endregion
    }
}
