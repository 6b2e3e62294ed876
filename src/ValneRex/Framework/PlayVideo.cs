namespace ValneRex.Framework
{
    /// <summary>
    /// Defines an instruction for playing a video
    /// </summary>
    public class PlayVideo : InstructionAction
    {
        /// <summary>
        /// Defaults to false, so by default later instructions do not wait for the video.
        /// </summary>
        private bool wait;

        /// <summary>
        /// Determines whether further instructions should wait for this instruction to execute or not
        /// </summary>
        public bool Wait
        {
            get { return this.wait; }
            set { this.wait = value; }
        }
    }
}
