using System;
using System.Collections.Generic;

///<summary>An ActivityLoader is a singleton GameObject that should be able to load a new Activity</summary> 
public interface IActivityLoader
{
    /// <summary>
    /// Loads a named activity directly; sequencedActivity false keeps it out of the curriculum
    /// sequence, and the nullable arguments stay unset when not given.
    /// </summary>
    void GetNextActivity(string activity, int dataSet, bool sequencedActivity = true, Dictionary<string, string> activitySpecific= null, Guid? reviewableActivityNode = null,int? timesThrough = null);

    /// <summary>
    /// if Curriculum Sequence has already been obtained from server, move to next activity in CurriculumSequence
    /// </summary>
    void GetNextActivity();
}
