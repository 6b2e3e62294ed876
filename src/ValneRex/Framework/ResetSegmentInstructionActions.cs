using System.Collections.Generic;

namespace ValneRex.Framework
{
    /// <summary>
    /// Resets the instructions for a given InstructionSetSegment
    /// </summary>
    public class ResetSegmentInstructionActions : InstructionAction
    {
        /// <summary>
        /// Both fields start null because no constructor creates them.
        /// </summary>
        private InstructionSetSegment targetInstructionSetSegment;
        private List<InstructionAction> instructionActions;

        /// <summary>
        /// Defines the InstructionSetSegment
        /// </summary>
        public InstructionSetSegment TargetInstructionSetSegment
        {
            // Holds a reference to the target segment, not a copy.
            get { return this.targetInstructionSetSegment; }
            set { this.targetInstructionSetSegment = value; }
        }

        /// <summary>
        /// Defines the instructions to be set
        /// </summary>
        public List<InstructionAction> InstructionActions
        {
            // Null until assigned, so readers must check for null before looping over it.
            get { return this.instructionActions; }
            set { this.instructionActions = value; }
        }
    }
}
