/*
 * Sets up and drives the map scene. It turns placeholder points into waypoints, spawns the avatar
 * and loads map data through DeloreanNet, passing FinishLoad as the callback. Afterwards it
 * handles clicks on waypoints: a click picks a station and the avatar walks there.
 * AvatarFinishedMove then opens that station's menu through DeloreanInterface, or shows
 * celebration sprites once every station is completed. MapActivity.CalcPrereqs reads MapInfo
 * through Instance.
 */
using Zenject;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Lanvania.Mercury;
using ValneRex;
using ValneRex.Framework;

public class DeloreanGame : MonoBehaviour {
    public Transform[] Points;
    public DeloreanWaypoint PointTemplate;
    public Transform SpawnPoint;
    public DeloreanAvatarController Avatar;
    public Transform AvatarPrefab;
    public Transform CelebrationSprites;
    public DeloreanNet Network;
    public DeloreanInterface Interface;
    private bool _timeToCelebrate;
    public LayerMask ClickMask;
    public MapInfo MapInfo;
    private ActivityStation _selectedStation;
    public Color AmbientLightColor;
    public Camera MyCam;

    public static DeloreanGame Instance { get; set; }
    public List<DeloreanElevator> Elevators = new List<DeloreanElevator>();

    private readonly List<DeloreanWaypoint> _waypoints = new List<DeloreanWaypoint>();

    public void Awake()
    {
        // Instance is assigned in Awake so other components can reach it from their Start, as
        // CaveLevelFader does.
        Instance = this;
      
        gameObject.AddComponent<FrameRateDisplay>();
    }
	
	// Use this for initialization
	public void Start ()
	{
	    RenderSettings.ambientLight = AmbientLightColor;
        foreach (var location in Points)
        {
            // Each placeholder point is replaced by a waypoint copy at the same pose, which gets a
            // copy of the marker's CompletedPlace and the point's Level; the placeholder is then
            // destroyed.
            var newPoint = Instantiate(PointTemplate, location.position, location.rotation);

            if (location.GetComponent<DeloreanWorldMarker>() != null)
            {
                var visual = location.GetComponent<DeloreanWorldMarker>().CompletedPlace;
                newPoint.Marker.CompletedPlace = Instantiate(visual, visual.position, visual.rotation);
            }
            else
            {
                Debug.LogWarning("You need to add a delorean world marker to your points and set up a Completed Place for each!");
            }


            _waypoints.Add(newPoint);
            var wayPoint = location.GetComponent<DeloreanWaypoint>();
            if (wayPoint != null)
            {
                newPoint.Level = wayPoint.Level;
            }
            Destroy(location.gameObject);
        }

        if (Avatar == null)
        {
            Debug.LogError("There is no avatar prefab set up!");
        }

        
        // The serialized Avatar reference is replaced by the spawned instance, so all later code
        // talks to the clone.
        Avatar = Instantiate(Avatar, SpawnPoint.position, Quaternion.identity);

        // Set the navmesh agent to be enabled
        Avatar.Agent.enabled = true;

        if (MyCam != null)
        {
            Avatar.TargetCam = MyCam;
        }

        if (AvatarPrefab == null)
        {
            Debug.LogError("The avatar prefab does not exist");
        }
        else
        {
            // The animator comes from AvatarPrefab's children, and map loading happens only when
            // AvatarPrefab is set.
            Avatar.Animator = AvatarPrefab.GetComponentInChildren<Animator>();

            MapInfo = Network.LoadActivityInfo(FinishLoad);
            MapInfo.CalculatePrereqs();
        }

        // Counts the completed sub-activities of every station, then adds completed children of
        // sub-activities that are not themselves completed. Example: sub-activity A completed, and
        // B open with two children of which one is completed, give 1 + 1 = 2.
        var totalCompleted = MapInfo.Stations.Select(
            station => station.Activity.SubActivities.Where(
                x => x.Status == ActivityStatus.Completed).ToList()).Where(
                    myList => myList.Any()).Select(myList => myList.Count).Sum();

        foreach (var station in MapInfo.Stations)
        {
            var activity = station.Activity;
            var subActs = activity.SubActivities.Where(act => act.Status != ActivityStatus.Completed);
            foreach (var act in subActs)
            {
                if (act.SubActivities.Count != 0)
                {
                    totalCompleted += act.SubActivities.Count(subAct => subAct.Status == ActivityStatus.Completed);
                }
            }
        }

        // if no sequences completed, dont show the last played sequence
        if (totalCompleted == 0)
        {
            MapInfo.LastPlayed = null;
            MapInfo.LastStation = null;
        }
    }

    public void FinishLoad()
    {
        // With no stations at all, Any is false and the map counts as finished.
        var uncompleted = MapInfo.Stations.Where(x => x.Activity.Status != ActivityStatus.Completed);
        if (!uncompleted.Any())
        {
            _timeToCelebrate = true;
        }
        Interface.SetupWorldButtons(MapInfo, _waypoints, _timeToCelebrate);

        if (MapInfo.LastStation != null && MapInfo.LastStation.Marker != null)
        {
            // Resuming at the last station places the avatar at its completed point if that
            // activity is done, otherwise at its marker, and attaches the visual prefab to the
            // agent.
            Avatar.Agent.Warp(MapInfo.LastStation.Activity.Status == ActivityStatus.Completed ? 
                MapInfo.LastStation.CompletedPoint.position : MapInfo.LastStation.Marker.position);
            AvatarPrefab.SetParent(Avatar.Agent.transform);
            AvatarPrefab.localPosition = Vector3.zero;
            AvatarPrefab.localRotation = Quaternion.identity;


            if (!_timeToCelebrate)
            {
                _selectedStation = MapInfo.LastStation;
                Interface.OpenLevelSelect(MapInfo.LastStation, null);
                // The sub-menu reopens only for a last-played activity that has a menu title and
                // is not ThisOrThat.
                if (!MapInfo.LastPlayed.ThisOrThat && !string.IsNullOrEmpty(MapInfo.LastPlayed.MenuTitle))
                {
                    Interface.OpenSubMenu(MapInfo.LastPlayed);
                }
            }
            else
            {
                DoCompleted();
            }
        }
        else
        {
            Avatar.SelectDestination(SpawnPoint.position);

            AvatarPrefab.SetParent(Avatar.transform);
            AvatarPrefab.localPosition = Vector3.zero;
            AvatarPrefab.localRotation = Quaternion.identity;
        }
        // Waypoints with no activity are hidden after the world buttons are set up.
        var farAwayStations = _waypoints.Where(waypoint => waypoint.HasActivity == false);
        foreach (var far in farAwayStations)
        {
            far.gameObject.SetActive(false);
        }
    }


    public void DoCompleted()
    {
        Avatar.SelectDestination(SpawnPoint.position);
    }

	// Update is called once per frame
	public void Update () {
	    // Clicks are ignored during the celebration. A click counts on mouse release, when the
	    // pointer is not over UI and a ray of up to 1000 units against ClickMask hits a
	    // DeloreanWaypoint.
	    if (!_timeToCelebrate)
	    {
            if (!Input.GetMouseButtonUp(0))
                return;

            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
                return;

            RaycastHit hit;
            var myRayCast = MyCam.ScreenPointToRay(Input.mousePosition);
            if (!Physics.Raycast(myRayCast, out hit, 1000, ClickMask))
                return;

            var wayPoint = hit.transform.GetComponent<DeloreanWaypoint>();
            if (wayPoint == null)
                return;

            PickPoint(wayPoint.MyStation);
	    }
	}

    public void PickPoint(ActivityStation activityStation)
    {
        // Only stations with Normal status accept a pick, and none while a menu is open, so locked
        // and completed stations ignore clicks.
        if (activityStation.Activity.Status != ActivityStatus.Normal || Interface.HasMenuOpen)
        {
            return;
        }

        _selectedStation = activityStation;

        var wayPoint = activityStation.Marker.GetComponent<DeloreanWaypoint>();
        if (wayPoint != null)
        {
            Avatar.SelectDestination(wayPoint);
        }
    }

    public void AvatarFinishedMove()
    {
        if (_timeToCelebrate)
        {
            CelebrationSprites.gameObject.SetActive(true);
        }
        else if (_selectedStation != null)
        {
            // The station is cleared after its menu opens, so the repeated arrival reports open it
            // only once.
            Interface.OpenLevelSelect(_selectedStation, null);
            _selectedStation = null;
        }
        
       
    }

    public void LaunchActivity(MapActivity activity)
    {
        Network.LaunchActivity(activity);
    }

    public void ReportLevelCompleted()
    {
        Network.ReportLevelCompleted();
    }
}
