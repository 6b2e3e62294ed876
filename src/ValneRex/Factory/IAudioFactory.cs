/*
 * Creates audio in one of two ways: from a named media-set item with a type and a requirement that
 * defaults to Required, or from a sound channel.
 */
using ValneRex.Enum;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace ValneRex.Factory
{
    public interface IAudioFactory
    {
        IAudio Create(IMediaSet mediaSet, string mediaName, AudioType audioType, AudioRequirement requirement = AudioRequirement.Required);
        IAudio Create(ISoundChannel soundChannel, string mediaName = null);
    }
}
