using ValneRex.Primitives;

namespace Uniject
{
    /// <summary>
    /// Creates materials from a resource path.
    /// </summary>
    public interface IMaterialFactory
    {
        IMaterial Create(string materialPath);
    }
}
