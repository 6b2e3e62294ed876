namespace ValneRex.Framework
{
    /// <summary>
    /// Base of one step of an instruction set: the media it acts on and the segment it belongs to
    /// </summary>
    public abstract class InstructionAction
    {
        private string targetID;
        private InstructionSetSegment instructionSetSegment;

        /// <summary>
        /// The id of the graphic, text, audio, video or animation the action works on
        /// </summary>
        public string TargetID
        {
            get { return this.targetID; }
            set { this.targetID = value; }
        }

        /// <summary>
        /// The segment of the instruction set the action runs in
        /// </summary>
        public InstructionSetSegment InstructionSetSegment
        {
            get { return this.instructionSetSegment; }
            set { this.instructionSetSegment = value; }
        }

        /// <summary>
        /// Run the action even when the instructions are interrupted before reaching it
        /// </summary>
        public bool CompleteOnInterrupt { get; set; }
    }
}
