using Assets.Plugins.Uniject.Primitives;
using ValneRex.Primitives;
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace Uniject.Impl
{
    /// <summary>
    /// Turns clips into 16-bit PCM WAV bytes and trims trailing quiet samples.
    /// </summary>
    public static class AudioClipExtensions
    {
        private const int HEADER_SIZE = 44;

        public static byte[] GetWavBytes(this IAudioClip clip)
        {
            // Clips with a frequency of 0 or 1 produce an empty array instead of a WAV.
            if (clip.Frequency > 1)
            {
                // Space for the header is reserved before the sample data and filled in
                // afterwards.
                using (var writer = ConvertToMemoryStream(clip))
                {
                    WriteHeader(writer, clip);
                    return writer.ToArray();
                }
            }
            return new byte[0];
        }

        /// <summary>
        /// Converts only the audio data to a MemoryStream
        /// </summary>
        /// <returns>
        /// A MemoryStream instance with space reserved for the header, followed by the audio data.
        /// </returns>
        /// <param name='clip'>
        /// the clip containing the audio
        /// </param>
        private static MemoryStream ConvertToMemoryStream(IAudioClip clip)
        {
            // Converts the clip into a byte array
            var samples = clip.GetData();
            var shorts = new short[samples.Length];
            var bytes = new byte[samples.Length * 2];

            for (int i = 0; i < samples.Length; i++)
            {
                // Scales a float in -1..1 to a signed 16-bit value; 0.5 becomes 16383, and values
                // outside the range wrap instead of clamping.
                shorts[i] = (short)(samples[i] * short.MaxValue);
            }

            // Copies native-endian shorts; BitConverter and BlockCopy use the machine byte order,
            // which is little-endian on usual targets as WAV expects.
            Buffer.BlockCopy(shorts, 0, bytes, 0, bytes.Length);

            // Write the audio clip data to a MemoryStream and returns 
            // the MemoryStream
            var stream = new MemoryStream();
            stream.Write(new byte[HEADER_SIZE], 0, HEADER_SIZE);
            stream.Write(bytes, 0, bytes.Length);
            return stream;
        }

        /// <summary>
        /// Writes the header to the WAV stream
        /// </summary>
        private static void WriteHeader(Stream stream, IAudioClip clip)
        {
            var hz = clip.Frequency;
            var channels = clip.Channels;
            // Samples counts per channel, so data bytes are samples * channels * 2.
            var samples = clip.Samples;

            // Rewind the stream
            stream.Seek(0, SeekOrigin.Begin);

            // 'RIFF' 4 characters
            var riff = Encoding.UTF8.GetBytes("RIFF");
            stream.Write(riff, 0, 4);

            // ChunkSize byte[4] 
            var chunkSize = BitConverter.GetBytes(stream.Length - 8);
            stream.Write(chunkSize, 0, 4);

            // 'WAVE' 4 characters
            var wave = Encoding.UTF8.GetBytes("WAVE");
            stream.Write(wave, 0, 4);

            // 'fmt ' constant bytes
            var fmt = Encoding.UTF8.GetBytes("fmt ");
            stream.Write(fmt, 0, 4);

            // Subchunk1Size 16 bytes
            var subChunk1 = BitConverter.GetBytes(16);
            stream.Write(subChunk1, 0, 4);

            // AudioFormat 2 bytes
            UInt16 two = 1;
            var audioFormat = BitConverter.GetBytes(two);
            stream.Write(audioFormat, 0, 2);

            // NumChannels 2 bytes 
            var numChannels = BitConverter.GetBytes(channels);
            stream.Write(numChannels, 0, 2);

            // SampleRate 4 bytes
            var sampleRate = BitConverter.GetBytes(hz);
            stream.Write(sampleRate, 0, 4);

            // ByteRate
            var byteRate = BitConverter.GetBytes(hz * channels * 2);
            stream.Write(byteRate, 0, 4);

            // BlockAlign
            UInt16 blockAlign = (ushort)(channels * 2);
            stream.Write(BitConverter.GetBytes(blockAlign), 0, 2);
            UInt16 one = 16;

            // BitsPerSample
            var bitsPerSample = BitConverter.GetBytes(one);
            stream.Write(bitsPerSample, 0, 2);

            // Encoding.UTF8.GetBytes("data") returns byte[4] { 100, 97, 116, 97 }, 
            // the. 'data' constant
            var data = Encoding.UTF8.GetBytes("data");
            stream.Write(data, 0, 4);

            // Subchunk2Size
            var subChunk2 = BitConverter.GetBytes(samples * channels * 2);
            stream.Write(subChunk2, 0, 4);
        }

        /// <summary>
        /// Trims part of an audio clip where the audio value is 0.
        /// </summary>
        /// <param name="clip">Clip.</param>
        public static IAudioClip TrimSilence(this IAudioClip clip, float min)
        {
            float[] samples = clip.GetData();

            return TrimSilence(samples, min, clip.Channels, clip.Frequency);
        }

        public static float[] GetData(this AudioClip audioClip)
        {
            float[] samples = new float[audioClip.samples * audioClip.channels];
            audioClip.GetData(samples, 0);
            return samples;
        }

        public static IAudioClip TrimSilence(float[] samples, float min, int channels, int hz, bool stream = false)
        {
            return TrimSilence(new System.Collections.Generic.List<float>(samples), min, channels, hz, stream);
        }

        /// <summary>
        /// Removes trailing samples at or below min in magnitude, scanning from the end; leading
        /// silence is kept.
        /// </summary>
        private static IAudioClip TrimSilence(System.Collections.Generic.List<float> samples, float min, int channels, int hz, bool stream = false)
        {
            int currentPosition = samples.Count - 1;

            // The loop stops at index 0 without checking it, so a fully quiet clip keeps that
            // index as the cut point.
            while (currentPosition > 0)
            {
                if (Mathf.Abs(samples[currentPosition]) > min)
                {
                    break;
                }
                currentPosition--;
            }

            if (samples.Count > 0)
            {
                // The first loud sample found is removed too, because the range starts at
                // currentPosition.
                samples.RemoveRange(currentPosition, samples.Count - currentPosition);
            }

            // An empty result gets one zero sample, because a clip needs at least one sample.
            if (samples.Count < 1)
            {
                samples.Add(0);
            }

            // The sample count passed here is per channel.
            UnityEngine.AudioClip result = UnityEngine.AudioClip.Create("TempClip", samples.Count / channels, channels, hz, stream);

            result.SetData(samples.ToArray(), 0);

            return new UnityAudioClip(result, false);
        }

        public static IAudioClip ConvertToAUnityAudioClip(this IAudioClip audioClip)
        {
            var data = audioClip.GetData();
            // data.Length includes all channels, so it is divided to get the per-channel sample count.
            var unityAudioClip = UnityEngine.AudioClip.Create("TempClip", data.Length / audioClip.Channels,
                audioClip.Channels, audioClip.Frequency, false);
            unityAudioClip.SetData(data, 0);
            return new UnityAudioClip(unityAudioClip, false);
        }
    }
}
