using UnityEngine;

/// <summary>
/// Keeps the camera it sits on at the program's 4:3 picture (800x600): on a wider or taller
/// screen the camera draws into a centred viewport and the rest stays black.
/// </summary>
[RequireComponent(typeof(Camera))]
public class AspectUtility : MonoBehaviour
{
    private const float WantedAspectRatio = 800f / 600f;

    private void Awake()
    {
        var screenAspect = (float)Screen.width / Screen.height;
        var camera = GetComponent<Camera>();

        if (screenAspect > WantedAspectRatio)
        {
            // Wider screen: bars left and right.
            var width = WantedAspectRatio / screenAspect;
            camera.rect = new Rect((1f - width) / 2f, 0f, width, 1f);
        }
        else
        {
            // Taller screen: bars above and below.
            var height = screenAspect / WantedAspectRatio;
            camera.rect = new Rect(0f, (1f - height) / 2f, 1f, height);
        }
    }
}
