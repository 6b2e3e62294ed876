/*
 * Holds the map's activity data: each station owns a root MapActivity, and activities nest through
 * SubActivities. MapInfo searches the stations in order for an activity by Guid. Through
 * CalculatePrereqs it walks every activity tree and locks any activity whose listed prerequisite
 * is not completed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ValneRex;
using Random = UnityEngine.Random;
using ValneRex.WireEntities.ActivityCompleted;

[Serializable]
public class MapActivity
{
    public Guid ActivityGuid;
    public string Description;
    public string WorldIconName;
    public string MenuIconName;
    public string ZoneIconColor;
    public Texture2D MenuIcon;


    public ActivityStatus Status;
    public bool LastActivity;

    
    public string SequenceIdentifier;
    public string ActivityName;
    public string MenuTitle;


    public int Dataset;
    public string UiMeta;

    public bool CompleteAll;
    public bool MiniSequence;
    public bool ThisOrThat;
    private readonly List<MapActivity> Prerequisites = new List<MapActivity>();

    public string ActivitySpecificData { get; set; }
    public int TimesPlayed { get; set; }


    public IEnumerable<ActivitySavedData> ActivitySavedData { get; set; }

    public List<Guid> PreReqGuids = new List<Guid>();
    public List<MapActivity> SubActivities = new List<MapActivity>();

    public void Complete()
    {
        Status = ActivityStatus.Completed;
    }

    /// <summary>
    /// Depth-first search: the activity itself, then each sub-activity tree in list order; returns
    /// null when the Guid is absent.
    /// </summary>
    public MapActivity FindActivity(Guid id)
    {
        if (ActivityGuid == id)
        {
            return this;
        }

        foreach (var act in SubActivities)
        {
            var maybe = act.FindActivity(id);
            if (maybe != null)
                return maybe;
        }

        return null;
    }

    public void CalcPrereqs()
    {
        // Children are processed first. Each prerequisite is looked up through
        // DeloreanGame.Instance.MapInfo, which must already be set. Unknown Guids are skipped, and
        // this pass only ever locks, never unlocks.
        foreach (var act in SubActivities)
        {
            act.CalcPrereqs();
        }
        foreach (var id in PreReqGuids)
        {
            var pre = DeloreanGame.Instance.MapInfo.FindActivity(id);
            if (pre != null && pre.Status != ActivityStatus.Completed)
            {
                Status = ActivityStatus.Locked;
                return;
            }
        }
    }
}

[Serializable]
public class ActivityStation
{
    public string Name = string.Empty;
    public string Icon;
    public Transform Marker;
    public Transform CompletedPoint;
    public MapActivity Activity;

    public void UpdateActivityStatus()
    {
        if (Activity == null || !Activity.CompleteAll)
        {
            return;
        }

        // For complete-all activities, the first not-yet-completed sub-activity becomes Normal and
        // the rest Locked, so they open one at a time: with [Completed, X, Y], X becomes playable
        // and Y stays locked.
        var noneDone = true;
        var subActs = Activity.SubActivities.Where(
            act => act.Status != ActivityStatus.Completed);
        foreach (var act in subActs)
        {
            if (noneDone)
            {
                act.Status = ActivityStatus.Normal;
                noneDone = false;
            }
            else
            {
                act.Status = ActivityStatus.Locked;
            }
        }
    }

    public MapActivity FindActivity(Guid id)
    {
        return Activity.FindActivity(id);
    }

    public void CalcPrereqs()
    {
        Activity.CalcPrereqs();
    }
}

[Serializable]
public class MapInfo : IMapInfo
{
    public List<ActivityStation> Stations;
    public ActivityStation LastStation;
    public MapActivity LastPlayed;

    public MapActivity FindActivity(Guid id) 
    {
        // Stations are searched in list order and the first match wins.
        foreach (var station in Stations)
        {
            var act = station.FindActivity(id);
            if (act != null)
                return act;
        }

        return null;
    }

    public void CalculatePrereqs()
    {
        foreach (var station in Stations)
        {
            station.CalcPrereqs();
        }
    }
}
