using System.Collections.Generic;
using ValneRex.WireEntities.ActivityCompleted;

namespace SelvoVel.Framework
{
    /// <summary>
    /// Defines a class which can convert an arbitrary string into a Dictionary<string,string> for
    /// activity specific data. Experience has shown this needs to be done by each activity
    /// </summary>
    public interface IActivitySpecificDataBuilder
    {
        /// <summary>
        /// Each activity parses its own string format into key-value pairs.
        /// </summary>
        Dictionary<string, string> BuildActivitySpecificDictionary(string activitySpecificData);

        /// <summary>
        /// Converts a list of ActivitySavedData (which is just a list of key-value pairs) into
        /// Dictionary<string,string> where the value of each key is separated by newlines. This way,
        /// the value can be easily split apart later when processing the response.
        /// </summary>
        Dictionary<string, string> ConvertSavedDataToActivitySpecific(
            Dictionary<string, string> activitySpecific, 
            IEnumerable<ActivitySavedData> saveData);
    }
}
