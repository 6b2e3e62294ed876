using System.Collections.Generic;

namespace ValneRex.Framework
{
    /// <summary>
    /// Defines the structure for dataset information
    /// </summary>
    public class DatasetInfo
    {
        /// <summary>
        /// Defaults to false, so a new instance is not dataset specific until this is set.
        /// </summary>
        private bool isDatasetSpecific;
        private List<int> datasets;

        /// <summary>
        /// Defines a flag that determines if this instance uses dataset specific 
        /// data. This is only true for audio played by the presenter, other 
        /// components will not be dataset specific. If this is true, the datasets
        /// will be checked to see if the audio item should be played
        /// </summary>
        public bool IsDatasetSpecific
        {
            get { return this.isDatasetSpecific; }
            set { this.isDatasetSpecific = value; }
        }

        /// <summary>
        /// Defines the datasets that should use this routine
        /// </summary>
        public List<int> Datasets
        {
            // The setter replaces the whole list; it does not merge with the current one.
            get { return this.datasets; }
            set { this.datasets = value; }
        }

        /// <summary>
        /// Creates an instance of DatasetInfo
        /// </summary>
        public DatasetInfo()
        {
            // The list starts empty, never null, so callers can add to it at once. The setter
            // below can still replace it with null.
            Datasets = new List<int>();
        }
    }
}
