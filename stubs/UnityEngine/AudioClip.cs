// Stand-in for Unity 5's UnityEngine.AudioClip: sound samples in memory (silence unless set); its length in samples gives how long it plays.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private float[] _data;

        private AudioClip()
        {
        }

        public int samples { get; private set; }

        public int channels { get; private set; }

        public int frequency { get; private set; }

        /// <summary>
        /// Seconds the clip plays.
        /// </summary>
        public float length
        {
            get { return frequency > 0 ? (float)samples / frequency : 0f; }
        }

        public bool isReadyToPlay
        {
            get { return true; }
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name,
                samples = lengthSamples,
                channels = channels,
                frequency = frequency,
                _data = new float[lengthSamples * channels]
            };
        }

        /// <summary>
        /// A blank clip standing in for loaded sound: one second of silence.
        /// </summary>
        internal static AudioClip Placeholder()
        {
            return Create("Placeholder", 44100, 1, 44100, false);
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            Array.Copy(_data, offsetSamples * channels, data, 0, Math.Min(data.Length, _data.Length - offsetSamples * channels));
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, _data, offsetSamples * channels, Math.Min(data.Length, _data.Length - offsetSamples * channels));
            return true;
        }
    }
}
