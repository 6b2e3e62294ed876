namespace ValneRex.Framework
{
    /// <summary>
    /// Defines an interaction that enables a button so that user interaction can take place
    /// </summary>
    public class EnableButton : InstructionAction
    {
        /// <summary>
        /// Flashing is off by default, and both timings default to 0 milliseconds.
        /// </summary>
        private bool enableFlash;
        private int flashAfter;
        private int flashInterval;
        private float glow;
        private int? moveOnAfter;

        /// <summary>
        /// Defines a flag that determines if the next button should flash
        /// </summary>
        public bool EnableFlash
        {
            get { return this.enableFlash; }
            set { this.enableFlash = value; }
        }

        /// <summary>
        /// Defines a the amount of milliseconds after which the next button should flash
        /// </summary>
        public int FlashAfter
        {
            // Stored as given; a negative value is not rejected.
            get { return this.flashAfter; }
            set { this.flashAfter = value; }
        }

        /// <summary>
        /// Defines the interval size for the flash in milliseconds
        /// </summary>
        public int FlashInterval
        {
            // Stored as given; 0 or a negative interval is not rejected.
            get { return this.flashInterval; }
            set { this.flashInterval = value; }
        }

        /// <summary>
        /// Defines the glow to put around the button
        /// </summary>
        public float Glow
        {
            get { return this.glow; }
            set { this.glow = value; }
        }

        /// <summary>
        /// Defines the amount of time after which the system should move to the next set of instructions. If the
        /// value is set to null the system should not timeout. Otherwise it should move to the next set of instructions.
        /// </summary>
        public int? MoveOnAfter
        {
            // Null means never time out, so do not use 0 to mean "no timeout"; 0 is a real value.
            get { return this.moveOnAfter; }
            set { this.moveOnAfter = value; }
        }
    }
}
