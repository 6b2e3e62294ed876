using System;
using QuaviTix.Extensions;

namespace SelvoVel.Recording
{
    class SampleAggregator
    {
        public SampleAggregator()
        {
        }

        public event EventHandler<MaxSampleEventArgs> MaximumCalculated;
        /// <summary>
        /// When null, notifications are never raised. Otherwise one is raised every
        /// NotificationThreshold samples.
        /// </summary>
        public uint? NotificationThreshold { get; set; }

        private float _maxCurrentValue;
        private float _minAggregateValue;
        /// <summary>
        /// The minimum starts at 0 and the maximum at 0.2. Both only ever widen and are never
        /// reset, so the range never shrinks below 0 to 0.2.
        /// </summary>
        private float _maxAggregateValue = 0.2f;

        private uint _count;

        public void Reset()
        {
            // Only the per-interval peak and the counter are cleared. The overall range is kept.
            _count = 0;
            _maxCurrentValue = 0;
        }

        public void Add(float value)
        {
            _maxCurrentValue = Math.Max(_maxCurrentValue, value);
            _minAggregateValue = Math.Min(_minAggregateValue, value);
            _maxAggregateValue = Math.Max(_maxAggregateValue, value);
            _count++;

            if (NotificationThreshold != null
                && _count >= NotificationThreshold)
            {
                // The interval peak is scaled into the overall range. For example, peak 0.1 with
                // range 0 to 0.2 gives (0.1 − 0) / (0.2 − 0) = 0.5.
                MaximumCalculated.RaiseEvent(this, new MaxSampleEventArgs((_maxCurrentValue - _minAggregateValue) / (_maxAggregateValue - _minAggregateValue)));
                Reset();
            }
        }
    }

    /// <summary>
    /// Event args that contain a maximum sample value
    /// </summary>
    public class MaxSampleEventArgs : EventArgs
    {
        /// <summary>
        /// Create MaxSampleEventArgs with a max sample value
        /// </summary>
        /// <param name="value">The maximum sample value to notify of</param>
        public MaxSampleEventArgs(float value)
        {
            Sample = value;
        }

        /// <summary>
        /// Gets the maximum sample value of this sample interval
        /// </summary>
        public float Sample { get; private set; }
    }
}
