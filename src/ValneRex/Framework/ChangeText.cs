using System.Collections.Generic;

namespace ValneRex.Framework
{
    /// <summary>
    /// Changes a text value to a new string
    /// </summary>
    public class ChangeText : InstructionAction
    {
        /// <summary>
        /// Null until assigned; the list can hold several strings.
        /// </summary>
        private List<string> newTextValues;

        /// <summary>
        /// Defines the new text value for the instruction
        /// </summary>
        public List<string> NewTextValues
        {
            get { return this.newTextValues; }
            set { this.newTextValues = value; }
        }
    }
}
