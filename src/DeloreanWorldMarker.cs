using UnityEngine;

/// <summary>
/// Marks a Delorean map point; CompletedPlace is what the point shows once its station is done.
/// </summary>
public class DeloreanWorldMarker : MonoBehaviour
{
    public Transform CompletedPlace;
}
