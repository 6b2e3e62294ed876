namespace ValneRex.Framework
{
    /// <summary>
    /// Defines an instruction for checking whether some form of input has been met or not for a given iteration
    /// </summary>
    public class MeetsCriteria : InstructionAction
    {
        /// <summary>
        /// Defaults to the first Conditions value.
        /// </summary>
        private CommonTemplateActivityData.Conditions testCondition;
        /// <summary>
        /// Defaults to 0; it is compared using TestCondition.
        /// </summary>
        private int testValue;
        /// <summary>
        /// The start and end markers are separate flags, so nothing here ensures each group start
        /// has a matching end.
        /// </summary>
        private bool groupFollowingInstructions;
        private bool endOfGroup;

        /// <summary>
        /// Defines the conditional to use in testing the value
        /// </summary>
        public CommonTemplateActivityData.Conditions TestCondition
        {
            get { return this.testCondition; }
            set { this.testCondition = value; }
        }

        /// <summary>
        /// Defines the value to test for
        /// </summary>
        public int TestValue
        {
            get { return this.testValue; }
            set { this.testValue = value; }
        }

        /// <summary>
        /// Defines whether this instruction is a group start instruction
        /// </summary>
        public bool GroupFollowingInstructions
        {
            get { return this.groupFollowingInstructions; }
            set { this.groupFollowingInstructions = value; }
        }

        /// <summary>
        /// Defines whether this instruction is the end of a group
        /// </summary>
        public bool EndOfGroup
        {
            // Both flags can be true on the same instruction; nothing here prevents it.
            get { return this.endOfGroup; }
            set { this.endOfGroup = value; }
        }
    }
}
