// Stand-in for Unity 5's UnityEngine.Animator: a state machine of animations; states and parameters are only remembered.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private string _state;

        /// <summary>
        /// The playback speed; 0 holds the animations.
        /// </summary>
        public float speed { get; set; } = 1f;

        public void Play(string stateName)
        {
            _state = stateName;
        }

        public void SetFloat(string name, float value)
        {
            _floats[name] = value;
        }
    }
}
