using UnityEngine;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Measures the frame rate, averaged over about half a second, for display while testing.
    /// </summary>
    public class FrameRateDisplay : MonoBehaviour
    {
        private const float INTERVAL_SECONDS = 0.5f;

        private int _frames;
        private float _elapsed;

        public float FramesPerSecond { get; private set; }

        public void Update()
        {
            _frames++;
            _elapsed += Time.unscaledDeltaTime;

            if (_elapsed >= INTERVAL_SECONDS)
            {
                FramesPerSecond = _frames / _elapsed;
                _frames = 0;
                _elapsed = 0;
            }
        }
    }
}
