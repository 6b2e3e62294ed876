// Stand-in for Unity 5's UnityEngine.AnimationState: the playing state of one clip of an Animation.
namespace UnityEngine
{
    public sealed class AnimationState
    {
        public float length
        {
            get { return 0f; }
        }

        public float speed { get; set; } = 1f;

        public float time { get; set; }

        public WrapMode wrapMode { get; set; }
    }
}
