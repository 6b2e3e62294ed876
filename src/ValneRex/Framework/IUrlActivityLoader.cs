/*
 * Loads activity parameters from a URL string.
 */
namespace ValneRex.Framework
{
    public interface IUrlActivityLoader
    {
        void LoadActivityParameters(string url);
    }
}
