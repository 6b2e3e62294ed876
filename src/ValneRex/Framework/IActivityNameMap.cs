/*
 * Maps between activity names, activity types and ActivityMetaData, and lists activities by
 * product mode, by test status and by language.
 */
using System;
using System.Collections.Generic;
using ValneRex.Enum;
using Lanvania.Framework;
using Lanvania.Framework.ServerCommunication;

namespace ValneRex.Framework
{
    public interface IActivityNameMap
    {
        System.Collections.Generic.ICollection<ActivityNamePair> AllActivities { get; }
        System.Collections.Generic.ICollection<ActivityNamePair> CompletedSequenceActivities { get; }

        /// <summary>
        /// Product mode defaults to English, and templated activities are included unless the
        /// caller passes false.
        /// </summary>
        System.Collections.Generic.ICollection<ActivityNamePair> GetCompletedActivitiesOfProductMode(Product productMode = Product.English, bool includeTemplatedActivities = true);

        /// <summary>
        /// Returns a HashSet, so each name pair appears at most once. Two flags decide whether
        /// unfinished and menu activities from the given list are included.
        /// </summary>
        System.Collections.Generic.HashSet<ActivityNamePair> GetActivityMap(bool includeUnfinishedActivities, bool includeMenuActivities, List<ActivityMetaData> activities);

        /// <summary>
        /// Turns metadata into a Type; ConvertActivityTypeToMetaData does the reverse.
        /// </summary>
        Type GetActivityTypeFromMetaData(ActivityMetaData activityData);

        /// <summary>
        /// Gets a sequence activity name from a Type, and GetActivityDetailsFromName gets metadata
        /// from a name.
        /// </summary>
        string GetSequenceActivityNameFromType(Type activityType);

        ActivityMetaData GetActivityDetailsFromName(string activityName);

        ActivityMetaData ConvertActivityTypeToMetaData(Type activityType);

        /// <summary>
        /// Regular, test, Spanish and Spanish test details each have their own method. Only the
        /// regular and Spanish lists take the templated flag, which defaults to true.
        /// </summary>
        System.Collections.Generic.List<ActivityMetaData> GetActivityDetails(bool includeTemplatedActivities = true);

        System.Collections.Generic.List<ActivityMetaData> GetTestActivityDetails();

        System.Collections.Generic.List<ActivityMetaData> GetSpanishActivityDetails(bool includeTemplatedActivities = true);

        System.Collections.Generic.List<ActivityMetaData> GetSpanishTestActivityDetails();

        System.Collections.Generic.List<ActivityMetaData> GetBothActivityAndTestActivityDetails();
    }
}
