/*
 * Holds one activity's results in four string-keyed dictionaries: saved key/value data, percentage
 * scores, mastery flags, and mastery with responses. The constructor starts each of them empty.
 */
using System.Collections.Generic;
using ValneRex.Framework;

namespace Lanvania.Framework.ServerCommunication
{
    public class SequenceDataProvider : ISequenceDataProvider
    {
        public SequenceDataProvider()
        {
            SavedData = new Dictionary<string, string>();
            PercentageScores = new Dictionary<string, ActivityPercentageData>();
            MasteryScores = new Dictionary<string, bool>();
            MasteryScoresWithResponseData = new Dictionary<string, ActivityMasteryData>();
        }

        /// <summary>
        /// The public setters let callers replace a dictionary or set it to null, and
        /// ToLegacyCompletedActivityData checks each one for null.
        /// </summary>
        public Dictionary<string, string> SavedData { get; set; }
        public Dictionary<string, ActivityPercentageData> PercentageScores { get; set; }
        public Dictionary<string, bool> MasteryScores  { get; set; }
        public Dictionary<string, ActivityMasteryData> MasteryScoresWithResponseData { get; set; }
    }
}
