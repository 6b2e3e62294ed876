// Stand-in for Unity 5's UnityEngine.AudioListener: the scene's ears; there is no sound output, so it is only switched on and off.
namespace UnityEngine
{
    public sealed class AudioListener : Behaviour
    {
    }
}
