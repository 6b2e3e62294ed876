using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using ValneRex.Framework;
using ValneRex.WireEntities.UnitBasedSequencer;
using Zenject;

/// <summary>
/// The Delorean map's data: it builds the map from the zone menu the sequencer sent (one station
/// per top menu entry) and hands the student's choice back when an activity is launched.
/// </summary>
public class DeloreanNet : MonoBehaviour
{
    [Inject]
    private IPreviousActivityData _previousActivityData = null;
    [Inject]
    private IActivityLoader _activityLoader = null;

    private readonly Dictionary<MapActivity, string> _identifiers = new Dictionary<MapActivity, string>();
    private MapInfo _mapInfo;

    /// <summary>
    /// Returns the map at once; onLoaded runs on the next frame, after the caller has stored it.
    /// </summary>
    public MapInfo LoadActivityInfo(Action onLoaded)
    {
        _mapInfo = new MapInfo { Stations = new List<ActivityStation>() };

        var menuElements = _previousActivityData.MenuElements ?? Enumerable.Empty<MenuElement>();
        foreach (var element in menuElements)
        {
            var station = new ActivityStation { Name = element.Description };
            station.Activity = ToMapActivity(element, station);
            _mapInfo.Stations.Add(station);
        }

        StartCoroutine(CallWhenLoaded(onLoaded));
        return _mapInfo;
    }

    /// <summary>
    /// Records the chosen entry as the student's lesson choice and moves on to the next activity.
    /// </summary>
    public void LaunchActivity(MapActivity activity)
    {
        string identifier;
        _previousActivityData.StudentLessonChoice = _identifiers.TryGetValue(activity, out identifier)
            ? identifier
            : activity.ActivityGuid.ToString();

        _activityLoader.GetNextActivity();
    }

    /// <summary>
    /// Marks the activity last played as completed.
    /// </summary>
    public void ReportLevelCompleted()
    {
        if (_mapInfo != null && _mapInfo.LastPlayed != null)
            _mapInfo.LastPlayed.Complete();
    }

    private IEnumerator CallWhenLoaded(Action onLoaded)
    {
        yield return null;
        onLoaded();
    }

    /// <summary>
    /// A satisfied entry is completed. The entry's UI metadata, a JSON document of its own, fills
    /// in the menu title, icons and menu flags.
    /// </summary>
    private MapActivity ToMapActivity(MenuElement element, ActivityStation station)
    {
        var activity = new MapActivity
        {
            Description = element.Description,
            UiMeta = element.UiMetadata,
            Status = element.Satisfied ? ActivityStatus.Completed : ActivityStatus.Normal
        };
        _identifiers[activity] = element.Identifier;

        Guid id;
        if (Guid.TryParse(element.Identifier, out id))
            activity.ActivityGuid = id;

        foreach (var prerequisite in element.Prerequisites ?? new List<string>())
        {
            if (Guid.TryParse(prerequisite, out id))
                activity.PreReqGuids.Add(id);
        }

        if (element.FirstActivity != null)
        {
            activity.SequenceIdentifier = element.FirstActivity.SequenceIdentifier;
            activity.ActivityName = element.FirstActivity.Activity;
            activity.Dataset = element.FirstActivity.Dataset;
            activity.ActivitySpecificData = element.FirstActivity.ActivitySpecificData;
            activity.ActivitySavedData = element.FirstActivity.ActivitySavedData;
            activity.TimesPlayed = element.FirstActivity.TimesPlayed;
        }

        if (!string.IsNullOrEmpty(element.UiMetadata))
            JsonConvert.PopulateObject(element.UiMetadata, activity);

        foreach (var subElement in element.MenuElements ?? new List<MenuElement>())
        {
            activity.SubActivities.Add(ToMapActivity(subElement, station));
        }

        if (element.MostRecentlyPlayedMenuElement)
        {
            _mapInfo.LastPlayed = activity;
            _mapInfo.LastStation = station;
        }

        return activity;
    }
}
