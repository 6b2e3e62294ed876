using System.Collections.Generic;

/// <summary>
/// The shorter and named forms in which callers ask an <see cref="IActivityLoader"/> for an
/// activity. C# tries them only where no form of the interface fits the call.
/// </summary>
public static class ActivityLoaderExtensions
{
    /// <summary>
    /// Forwards to <see cref="IActivityLoader.GetNextActivity(string, int, bool, Dictionary{string, string}, System.Guid?, int?)"/>:
    /// playImmediately is its sequencedActivity flag, and timesPlayed stands for timesThrough when
    /// that is not given.
    /// </summary>
    public static void GetNextActivity(this IActivityLoader activityLoader, string activity, int dataSet = 0, bool playImmediately = true,
        Dictionary<string, string> activitySpecificData = null, int? timesThrough = null, int? timesPlayed = null)
    {
        activityLoader.GetNextActivity(activity, dataSet, playImmediately, activitySpecificData, null, timesThrough ?? timesPlayed);
    }
}
