using ValneRex.Framework;

namespace SelvoVel.ActivityTemplates
{
    /// <summary>
    /// Base of the templated activities (ScreenBuilderTemplate, AssessmentTemplate,
    /// HiddenObjectsTemplate, MovingClickableObjectTemplate): they build their screens from an
    /// instruction set, whose instruction component the template holds here and plays through the
    /// state manager. While OverrideTimeOut is set, a time-out plays the instruction set's own
    /// time-out actions instead of replaying the last instruction.
    /// </summary>
    public abstract class ActivityTemplate : Activity
    {
        protected ActivityTemplate(ActivityDependencies dependencies)
            : base(dependencies)
        {
            OverrideTimeOut = true;
        }

        /// <summary>
        /// The instruction component of the current screen or segment; the template disposes and
        /// replaces it.
        /// </summary>
        protected IInstructionComponent InstructionComponent { get; set; }

        /// <summary>
        /// Set while the instruction component answers time-outs; the templates clear it in their
        /// last state, so the activity's own time-out handling applies from there on.
        /// </summary>
        protected bool OverrideTimeOut { get; set; }

        /// <summary>
        /// Plays the instruction component's current segment. It can be interrupted (a press skips
        /// it) until it raises its CompletedActionEventHandler, where the template unregisters it.
        /// </summary>
        protected void PlayInstructionSet()
        {
            StateManager.RegisterInterruptible(InstructionComponent);
            InstructionComponent.Start();
        }

        public override void TimedOut(int timedOutTimes)
        {
            if (!OverrideTimeOut || InstructionComponent == null)
            {
                base.TimedOut(timedOutTimes);
                return;
            }

            // The component plays its time-out actions, then raises its completion as after any
            // other segment.
            InstructionComponent.InstructionSetSegment = InstructionSetSegment.Timeout;
            InstructionComponent.Start();
        }
    }
}
