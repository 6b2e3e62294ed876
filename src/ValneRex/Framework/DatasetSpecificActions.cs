using System.Collections.Generic;

namespace ValneRex.Framework
{
    /// <summary>
    /// Defines a class for dataset specific actions
    /// </summary>
    public class DatasetSpecificActions : InstructionAction
    {
        /// <summary>
        /// Null until assigned, because no constructor creates the list.
        /// </summary>
        private List<DatasetActionCase> datasetActionCases;

        /// <summary>
        /// A collection of datasets and instruction action groups
        /// </summary>
        public List<DatasetActionCase> DatasetActionCases
        {
            // The setter replaces the whole list of cases.
            get { return this.datasetActionCases; }
            set { this.datasetActionCases = value; }
        }
    }
}
