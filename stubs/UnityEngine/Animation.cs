// Stand-in for Unity 5's UnityEngine.Animation: plays named clips; the stand-in's clips have no frames, so an animation is over as soon as it starts.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
        private AnimationClip _clip;

        /// <summary>
        /// The state of the named clip (made on first use, zero seconds long).
        /// </summary>
        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (!_states.TryGetValue(name, out state))
                {
                    _states[name] = state = new AnimationState();
                }
                return state;
            }
        }

        public AnimationClip clip
        {
            get { return _clip ?? (_clip = new AnimationClip()); }
            set { _clip = value; }
        }

        public bool isPlaying
        {
            get { return false; }
        }

        public bool IsPlaying(string name)
        {
            return false;
        }

        public bool Play()
        {
            return true;
        }

        public bool Play(string animation)
        {
            this[animation].time = 0f;
            return true;
        }

        public void Stop()
        {
        }

        public AnimationState PlayQueued(string animation)
        {
            return this[animation];
        }
    }
}
