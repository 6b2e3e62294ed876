/*
 * Extends the base request result with the next activity name, the next dataset number, a string
 * map of activity-specific data and an optional TimesThrough value.
 */
using System.Collections.Generic;

namespace Lanvania.Framework.ServerCommunication
{
    public class ActivityRequestResult : RequestResult
    {
        public string NextActivity { get; set; }
        public int NextDataset { get; set; }
        public Dictionary<string, string> ActivitySpecificData { get; set; }
        public int? TimesThrough { get; set; }

        /// <summary>
        /// TimesThrough stays null unless passed; every other value is stored exactly as given.
        /// </summary>
        public ActivityRequestResult(bool success, string nextActivity,
            int nextDataset, Dictionary<string, string> activitySpecificData, int? timesThrough = null):base(success)
        {
            this.NextActivity = nextActivity;
            this.NextDataset = nextDataset;
            this.ActivitySpecificData = activitySpecificData;
            this.TimesThrough = timesThrough;
        }
    }
}
