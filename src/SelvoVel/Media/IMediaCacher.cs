/*
 * Caches a byte array at the given path and reports the result as a bool.
 */
namespace SelvoVel.Media
{
    public interface IMediaCacher
    {
        bool Cache(string path, byte[] bytes);
    }
}
