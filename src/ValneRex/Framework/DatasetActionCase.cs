using System.Collections.Generic;

namespace ValneRex.Framework
{
    /// <summary>
    /// Defines a dataset and a set of instructions for that dataset
    /// </summary>
    public class DatasetActionCase
    {
        /// <summary>
        /// Neither list is created here, so both stay null until assigned.
        /// </summary>
        private List<int> datasets;
        private List<InstructionAction> instructionActions;

        /// <summary>
        /// The datasets to be used. These are the datasets for the case statement, (these should be the case key for this class)
        /// </summary>
        public List<int> Datasets
        {
            // Nothing stops two cases from listing the same dataset; which case wins is decided by
            // the code that reads them.
            get { return this.datasets; }
            set { this.datasets = value; }
        }

        /// <summary>
        /// The instructions that each of the set of datasets will use
        /// </summary>
        public List<InstructionAction> InstructionActions
        {
            // The list may be empty, which gives a case that runs nothing.
            get { return this.instructionActions; }
            set { this.instructionActions = value; }
        }
    }
}
