using UnityEngine;

/// <summary>
/// A point on the Delorean map the avatar can walk to, on one level of the map. A point with a
/// station has an activity to play there.
/// </summary>
public class DeloreanWaypoint : MonoBehaviour
{
    public DeloreanWorldMarker Marker;
    public int Level;
    public bool HasActivity;
    public ActivityStation MyStation;
}
