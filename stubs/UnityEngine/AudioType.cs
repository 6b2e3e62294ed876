// Stand-in for Unity 5's UnityEngine.AudioType: the encoding of downloaded sound.
namespace UnityEngine
{
    public enum AudioType
    {
        UNKNOWN,
        OGGVORBIS
    }
}
