using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Delorean map's menus: the level select of a station, the sub-menu of an activity with
/// sub-activities, and the icons they show. One instance per scene, reached through Instance.
/// </summary>
public class DeloreanInterface : MonoBehaviour
{
    public static DeloreanInterface Instance { get; private set; }

    public ActivityButton ActivityButtonTemplate;
    public ActivityScreen LevelSelectScreen;
    public ActivityScreen SubMenuScreen;
    /// <summary>
    /// Menu icons by the icon name an activity gives.
    /// </summary>
    public List<DeloreanIconCombo> Icons = new List<DeloreanIconCombo>();

    private Action _onClosed;

    public bool HasMenuOpen
    {
        get { return LevelSelectScreen.gameObject.activeSelf || SubMenuScreen.gameObject.activeSelf; }
    }

    public void Awake()
    {
        Instance = this;

        LevelSelectScreen.CloseButton.onClick.AddListener(CloseMenus);
        SubMenuScreen.CloseButton.onClick.AddListener(() => SubMenuScreen.gameObject.SetActive(false));
    }

    /// <summary>
    /// Gives the stations, in order, to the waypoints, in order: each such waypoint gets its
    /// station, and each station its marker and completed point. A station's completed place
    /// shows once it is done, or when everything is done.
    /// </summary>
    public void SetupWorldButtons(MapInfo mapInfo, List<DeloreanWaypoint> waypoints, bool allCompleted)
    {
        for (int i = 0; i < mapInfo.Stations.Count && i < waypoints.Count; i++)
        {
            var station = mapInfo.Stations[i];
            var waypoint = waypoints[i];

            station.UpdateActivityStatus();
            station.Marker = waypoint.transform;

            waypoint.MyStation = station;
            waypoint.HasActivity = true;

            if (waypoint.Marker != null && waypoint.Marker.CompletedPlace != null)
            {
                station.CompletedPoint = waypoint.Marker.CompletedPlace;
                waypoint.Marker.CompletedPlace.gameObject.SetActive(allCompleted || station.Activity.Status == ActivityStatus.Completed);
            }
        }
    }

    /// <summary>
    /// Shows the station's menu; onClosed, when given, runs once the menus are closed.
    /// </summary>
    public void OpenLevelSelect(ActivityStation station, Action onClosed)
    {
        _onClosed = onClosed;
        LevelSelectScreen.gameObject.SetActive(true);
        LevelSelectScreen.UpdateActivityScreen(station.Activity);
    }

    public void OpenSubMenu(MapActivity activity)
    {
        SubMenuScreen.gameObject.SetActive(true);
        SubMenuScreen.UpdateActivityScreen(activity);
    }

    /// <summary>
    /// The icon named by the activity's MenuIconName, or null when there is none.
    /// </summary>
    public Sprite GetImage(MapActivity activity)
    {
        var combo = Icons.Find(x => x.Name == activity.MenuIconName);
        return combo != null ? combo.Icon : null;
    }

    /// <summary>
    /// An activity with sub-activities opens its sub-menu; any other is played.
    /// </summary>
    public void SelectActivity(MapActivity activity)
    {
        if (activity.SubActivities.Count > 0)
        {
            OpenSubMenu(activity);
            return;
        }

        CloseMenus();
        DeloreanGame.Instance.LaunchActivity(activity);
    }

    private void CloseMenus()
    {
        LevelSelectScreen.gameObject.SetActive(false);
        SubMenuScreen.gameObject.SetActive(false);

        if (_onClosed != null)
        {
            var onClosed = _onClosed;
            _onClosed = null;
            onClosed();
        }
    }
}
