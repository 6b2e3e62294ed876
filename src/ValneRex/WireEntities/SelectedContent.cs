/*
 * Describes the content chosen for an activity and data set, and flattens its name-value list into
 * a dictionary for lookup by name.
 */
using System.Collections.Generic;

namespace ValneRex.WireEntities
{
    public class SelectedContent
    {
        public string Activity { get; set; }
        public short DataSetNum { get; set; }
        public List<ActivitySpecificData> ActivitySpecificDatas { get; set; }
        public int TimesPlayed { get; set; }
    }

    public static class ActivitySpecificDataExtensions
    {
        /// <summary>
        /// A null list returns null and an empty list returns an empty dictionary. A duplicate or
        /// null Name makes Dictionary.Add throw, so names must be unique and set.
        /// </summary>
        public static Dictionary<string, string> ToActivitySpecificDictionary(this List<ActivitySpecificData> activitySpecificDatas)
        {
            if (activitySpecificDatas == null)
                return null;

            var dictionary = new Dictionary<string, string>();

            foreach (var activitySpecificData in activitySpecificDatas)
            {
                dictionary.Add(activitySpecificData.Name, activitySpecificData.Value);
            }

            return dictionary;
        }
    }
}
