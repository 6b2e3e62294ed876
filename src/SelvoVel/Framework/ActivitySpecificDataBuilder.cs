using System.Collections.Generic;
using QuaviTix.Web;
using ValneRex.WireEntities.ActivityCompleted;

namespace SelvoVel.Framework
{
    /// <summary>
    /// Reads activity specific data written as in a URL query, "key=value" pairs joined by '&amp;'
    /// (names and values decoded, a name without '=' has an empty value), and merges saved data into
    /// it.
    /// </summary>
    public class ActivitySpecificDataBuilder : IActivitySpecificDataBuilder
    {
        public Dictionary<string, string> BuildActivitySpecificDictionary(string activitySpecificData)
        {
            return new Dictionary<string, string>(HttpUtility.ParseQueryString(activitySpecificData));
        }

        /// <summary>
        /// A copy of activitySpecific with every saved pair added; a key given more than once holds
        /// its values one per line, in the order they came.
        /// </summary>
        public Dictionary<string, string> ConvertSavedDataToActivitySpecific(
            Dictionary<string, string> activitySpecific,
            IEnumerable<ActivitySavedData> saveData)
        {
            var result = activitySpecific == null
                ? new Dictionary<string, string>()
                : new Dictionary<string, string>(activitySpecific);

            if (saveData == null)
            {
                return result;
            }

            foreach (var saved in saveData)
            {
                string value;
                result[saved.Key] = result.TryGetValue(saved.Key, out value) ? value + "\n" + saved.Value : saved.Value;
            }

            return result;
        }
    }
}
