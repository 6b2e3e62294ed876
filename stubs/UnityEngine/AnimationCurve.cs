// Stand-in for Unity 5's UnityEngine.AnimationCurve: a value over time; only the ease-in-out curve is made.
namespace UnityEngine
{
    public sealed class AnimationCurve
    {
        private readonly float _timeStart;
        private readonly float _valueStart;
        private readonly float _timeEnd;
        private readonly float _valueEnd;

        private AnimationCurve(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            _timeStart = timeStart;
            _valueStart = valueStart;
            _timeEnd = timeEnd;
            _valueEnd = valueEnd;
        }

        /// <summary>
        /// A curve from the start to the end value, flat at both ends.
        /// </summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(timeStart, valueStart, timeEnd, valueEnd);
        }

        public float Evaluate(float time)
        {
            var t = Mathf.Clamp01((time - _timeStart) / (_timeEnd - _timeStart));
            return _valueStart + (_valueEnd - _valueStart) * t * t * (3f - 2f * t);
        }
    }
}
