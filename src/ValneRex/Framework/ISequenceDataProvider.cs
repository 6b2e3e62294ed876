/*
 * Carries four settable string-keyed tables: percentage scores, saved strings, mastery data with
 * responses and plain mastery flags.
 */
using System.Collections.Generic;

namespace ValneRex.Framework
{
    public interface ISequenceDataProvider
    {
        Dictionary<string, ActivityPercentageData> PercentageScores { get; set; }

        Dictionary<string, string> SavedData { get; set; }

        Dictionary<string, ActivityMasteryData> MasteryScoresWithResponseData { get; set; }

        Dictionary<string, bool> MasteryScores { get; set; }
    }
}
