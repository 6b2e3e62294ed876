// Stand-in for Unity 5's UnityEngine.AnimationEvent: a method called by name at a time of a clip.
namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public string functionName { get; set; }

        public float time { get; set; }
    }
}
