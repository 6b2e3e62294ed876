/*
 * Value type naming an activity, its dataset number and extra string data;
 * default(ActivityInstance) has a null name and dictionary and dataset 0.
 */
using System.Collections.Generic;

namespace ValneRex.Framework
{
    /// <summary>
    /// Helper struct to represent an instance of an activity.  
    /// </summary>
    public struct ActivityInstance
    {
        public readonly string Activity;
        public readonly int Dataset;
        public readonly Dictionary<string, string> ActivitySpecificData;

        public ActivityInstance(string activity, int dataset, Dictionary<string, string> activitySpecificData)
        {
            Activity = activity;
            Dataset = dataset;
            // Keeps the caller's dictionary reference, so later edits to that dictionary show
            // through this instance.
            ActivitySpecificData = activitySpecificData;
        }
    }
}
