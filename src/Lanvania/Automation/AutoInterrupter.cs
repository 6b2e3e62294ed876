/*
 * Calls Interrupt on the injected state manager once every 60 Update calls, using a counter that
 * wraps at SkipInterval; once Dispose clears the manager, Update does nothing.
 */
using Lanvania.Automation.Interface;
using ValneRex.Manager;
using ValneRex.Primitives;
using UnityEngine;

namespace Lanvania.Automation
{
    /// <summary>
    /// This will perform an Interrupt every SkipInterval number of frames.
    /// </summary>
    public class AutoInterrupter : ComponentBase, IAutomationInterrupter
    {
        private IStateManager _stateManager;
        private int _currFrame = 0;
        private const int SkipInterval = 60;

        public AutoInterrupter(IStateManager stateManager) : base(stateManager.GameObject)
        {
            _stateManager = stateManager;
        }

        protected override void Update()
        {
            if (_stateManager != null)
            {
                // The counter cycles 0 to 59: starting from 0, the 60th call wraps it back to 0
                // and interrupts, then every 60th call after that.
                _currFrame = (_currFrame = (_currFrame + 1) % SkipInterval);
                if (_currFrame == 0)
                {
                    _stateManager.Interrupt();
                }
            }
        }

        public override void Dispose()
        {
            _stateManager = null;
            base.Dispose();
        }
    }
}
