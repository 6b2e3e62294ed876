/*
 * Names three camera views: scene, over the shoulder and customizer.
 */
namespace Lanvania.Mercury
{
    public enum MazelCoasterCameraState
    {
        Scene,
        OverTheShoulder,
        Customizer
    }
}
