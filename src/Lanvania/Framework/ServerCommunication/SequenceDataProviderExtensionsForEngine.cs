/*
 * Converts the dictionaries of an ISequenceDataProvider into a CompletedActivityData. Each
 * non-empty dictionary becomes an array of wire records keyed by skill name or data key, and
 * response lists are converted item by item through ToResponseData.
 */
using System.Linq;
using Lanvania.Business.Model;
using ValneRex.Framework;
using ActivitySavedData = ValneRex.WireEntities.ActivityCompleted.ActivitySavedData;

namespace Lanvania.Framework.ServerCommunication
{
    public static class SequenceDataProviderExtensionsForEngine
    {
        public static CompletedActivityData ToLegacyCompletedActivityData(this ISequenceDataProvider sequenceDataProvider)
        {
            var completedActivityData = new CompletedActivityData();

            // ScoringData is always created, even when there are no scores, so callers get an
            // empty ScoringData and not null.
            completedActivityData.ScoringData = new ScoringData();

            if (sequenceDataProvider.MasteryScores != null && sequenceDataProvider.MasteryScores.Count > 0)
            {
                completedActivityData.ScoringData.MasteryDataCollection =
                    sequenceDataProvider.MasteryScores.Select(sd => new MasteryData { SkillName = sd.Key, Mastered = sd.Value }).ToArray();
            }

            // When this dictionary is non-empty, it replaces the array built from MasteryScores
            // instead of merging with it. For example, three plain mastery entries and one entry
            // with responses give a collection of one.
            if (sequenceDataProvider.MasteryScoresWithResponseData != null && sequenceDataProvider.MasteryScoresWithResponseData.Count > 0)
            {
                completedActivityData.ScoringData.MasteryDataCollection =
                    sequenceDataProvider.MasteryScoresWithResponseData.Select(
                        sd =>
                        new MasteryData
                            {
                                SkillName = sd.Key,
                                Mastered = sd.Value.Mastered,
                                Responses = sd.Value.Responses != null ? (from x in sd.Value.Responses select x.ToResponseData()).ToArray() : null
                            }).ToArray();
            }

            if (sequenceDataProvider.PercentageScores != null && sequenceDataProvider.PercentageScores.Count > 0)
            {
                completedActivityData.ScoringData.PercentageDataCollection =
                    sequenceDataProvider.PercentageScores.Select(
                        pd =>
                        new PercentageData
                            {
                                SkillName = pd.Key,
                                NumCorrect = pd.Value.NumCorrect,
                                NumPossible = pd.Value.NumPossible,
                                Responses = pd.Value.Responses != null ? (from x in pd.Value.Responses select x.ToResponseData()).ToArray() : null
                            }).ToArray();
            }

            // Empty or null dictionaries leave the matching collection unset on the result.
            if (sequenceDataProvider.SavedData != null && sequenceDataProvider.SavedData.Count > 0)
            {
                completedActivityData.ActivitySavedDataCollection =
                    sequenceDataProvider.SavedData.Select(sd => new ActivitySavedData { Key = sd.Key, Value = sd.Value }).ToArray();
            }

            return completedActivityData;
        }
    }
}
