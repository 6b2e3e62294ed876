using UnityEngine;

/// <summary>
/// Marks a camera that needs no AspectUtility, so a scene's check does not add one.
/// </summary>
public class AspectUtilityNotNeededFlag : MonoBehaviour
{
}
