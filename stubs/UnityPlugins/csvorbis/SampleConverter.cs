// Stand-in for csvorbis's SampleConverter: 16-bit little-endian PCM bytes to shorts, shorts to
// floats in [-1, 1).
namespace Assets.Plugins.csvorbis
{
    public static class SampleConverter
    {
        public static short[] Convert(byte[] data)
        {
            var samples = new short[data.Length / 2];
            for (int i = 0; i < samples.Length; i++)
            {
                samples[i] = (short)(data[2 * i] | (data[2 * i + 1] << 8));
            }

            return samples;
        }

        public static float[] Convert(short[] data)
        {
            var samples = new float[data.Length];
            for (int i = 0; i < samples.Length; i++)
            {
                samples[i] = data[i] / 32768f;
            }

            return samples;
        }
    }
}
