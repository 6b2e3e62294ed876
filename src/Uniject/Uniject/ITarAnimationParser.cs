using QuaviTix.Tasks;

namespace Uniject
{
    /// <summary>
    /// Reads an animation packed in a tar archive: its JSON, its atlas and its sound.
    /// </summary>
    public interface ITarAnimationParser
    {
        Task<TarAnimation> Parse(byte[] tarBytes, string audioCompressionType);
    }
}
