/*
 * Holds an activity name, an Md5 string, and lists of dataset numbers and completed dataset
 * numbers.
 */
using System.Collections.Generic;

namespace ValneRex.Media
{
    public class IMLPath
    {
        public string ActivityName { get; set; }

        public string Md5 { get; set; }

        public List<short> Datasets { get; set; }

        public List<short> CompletedDatasets { get; set; }
    }
}
