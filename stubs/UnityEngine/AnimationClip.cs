// Stand-in for Unity 5's UnityEngine.AnimationClip: an animation's keyframes and events; it has no frames, so its events never fire.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        private readonly List<AnimationEvent> _events = new List<AnimationEvent>();

        /// <summary>
        /// Seconds; a clip without frames is zero seconds long.
        /// </summary>
        public float length
        {
            get { return 0f; }
        }

        public void AddEvent(AnimationEvent evt)
        {
            _events.Add(evt);
        }
    }
}
