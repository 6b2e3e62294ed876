/*
 * Feeds each sampled microphone level into a SampleAggregator and exposes the aggregator's
 * MaximumCalculated event directly. Subscribers get one notification per threshold count of
 * samples, 100 unless NotificationThreshold is set.
 */
using System;
using ValneRex.Primitives;

namespace SelvoVel.Recording
{
    public class AudioGraph
    {
        private readonly SampleAggregator _aggregator;

        public AudioGraph()
        {
            _aggregator = new SampleAggregator {NotificationThreshold = 100 };
        }
       
        public event EventHandler<MaxSampleEventArgs> MaximumCalculated
        {
            add { _aggregator.MaximumCalculated += value; }
            remove { _aggregator.MaximumCalculated -= value; }
        }

        public uint NotificationThreshold
        {
            // Write-only; replaces the default of 100 set in the constructor.
            set { _aggregator.NotificationThreshold = value; }
        }

        public bool HasCapturedAudio { get; private set; }

        public void OnSample(object sender, AudioSampledEventArgs e)
        {
            _aggregator.Add(e.Level);
        }
    }
}
