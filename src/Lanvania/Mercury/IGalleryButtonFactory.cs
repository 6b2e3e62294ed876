/*
 * Produces avatar gallery buttons through a single parameterless build call.
 */
namespace Lanvania.Mercury
{
    public interface IGalleryButtonFactory
    {
        AvatarGalleryButton Build();
    }
}
