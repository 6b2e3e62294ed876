namespace ValneRex.Framework
{
    /// <summary>
    /// Causes instructions to pause for a specified amount of time
    /// </summary>
    public class Delay : InstructionAction
    {
        /// <summary>
        /// Defaults to 0 milliseconds, and it is not range checked.
        /// </summary>
        private int milliseconds;
        /// <summary>
        /// Defaults to false, so by default a timeout does not interrupt the delay.
        /// </summary>
        private bool interruptible;

        /// <summary>
        /// Defines the amount of time for the delay
        /// </summary>
        public int Milliseconds
        {
            get { return this.milliseconds; }
            set { this.milliseconds = value; }
        }

        /// <summary>
        /// Determines if this delay can be interruptible by a timeout or no
        /// </summary>
        public bool Interruptible
        {
            get { return this.interruptible; }
            set { this.interruptible = value; }
        }
    }
}
