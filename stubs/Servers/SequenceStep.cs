// Part of the stand-in for the program's servers: one activity of a student's session, on a dataset.
using System.Collections.Generic;

namespace Servers
{
    public class SequenceStep
    {
        public string Activity { get; set; }

        public int DataSet { get; set; }

        /// <summary>
        /// The activity-specific data handed out with the activity ({"Test":"end"}), if any.
        /// </summary>
        public Dictionary<string, string> ActivitySpecific { get; set; }
    }
}
