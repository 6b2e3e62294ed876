namespace ValneRex.Framework
{
    /// <summary>
    /// Defines an instruction action for playing an animation
    /// </summary>
    public class PlayAnimation : InstructionAction
    {
        /// <summary>
        /// Defaults to false, so by default later instructions do not wait for the animation.
        /// </summary>
        private bool wait;
        
        /// <summary>
        /// Determines if other instructions should wait for this instruction to execute before running or not
        /// </summary>
        public bool Wait
        {
            get { return this.wait; }
            set { this.wait = value; }
        }
    }
}
