using QuaviTix;
using SelvoVel.Media;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.Sprites
{
    /// <summary>
    /// Makes audios from a media set and starts loading them. The audio type picks the language:
    /// sound effects have none, L1 and L1Fade are in the student's first language, everything
    /// else in the second.
    /// </summary>
    public class AudioFactory : IAudioFactory
    {
        private readonly MediaElementLoaderFactory _mediaElementLoaderFactory;

        public AudioFactory(MediaElementLoaderFactory mediaElementLoaderFactory)
        {
            _mediaElementLoaderFactory = mediaElementLoaderFactory;
        }

        /// <summary>
        /// A name the media set lacks gets the stub audio under the name asked for, so the events
        /// of the audio still carry that name.
        /// </summary>
        public IAudio Create(IMediaSet mediaSet, string mediaName, AudioType audioType, AudioRequirement requirement = AudioRequirement.Required)
        {
            var record = mediaSet.LookupAudio(mediaName, GetLanguage(audioType), requirement);
            if (record.IsStubbed)
            {
                record = new AudioRecord(record.Priority, mediaName, record.Md5Url, record.FileSize, record.OralLanguage) { IsStubbed = true };
            }

            var mediaElementLoader = _mediaElementLoaderFactory.Create(record);
            var audio = new Audio(mediaName, audioType, record, mediaElementLoader);
            mediaElementLoader.Load();
            return audio;
        }

        public IAudio Create(ISoundChannel soundChannel, string mediaName = null)
        {
            return new Audio(soundChannel, mediaName);
        }

        /// <summary>
        /// Sound effects and recordings (RecordingManager files them so) have no language.
        /// </summary>
        private static Language? GetLanguage(AudioType audioType)
        {
            switch (audioType)
            {
                case AudioType.Sfx:
                case AudioType.Recording:
                    return null;
                case AudioType.L1:
                case AudioType.L1Fade:
                    return Student.L1;
                default:
                    return Student.L2;
            }
        }
    }
}
