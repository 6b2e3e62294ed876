using QuaviTix.Tasks;
using ValneRex.Primitives;

namespace Uniject
{
    /// <summary>
    /// Turns audio bytes into playable clips.
    /// </summary>
    public interface IAudioClipFactory
    {
        /// <summary>
        /// Decodes encoded audio; audioType is its file extension, such as "ogg".
        /// </summary>
        Task<IAudioClip> Create(byte[] encodedBytes, string audioType);

        /// <summary>
        /// Builds a clip from raw 16-bit PCM bytes.
        /// </summary>
        IAudioClip Create(byte[] bytes, int channels, int frequency);
    }
}
