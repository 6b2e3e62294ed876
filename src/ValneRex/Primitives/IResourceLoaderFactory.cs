namespace ValneRex.Primitives
{
    /// <summary>
    /// Creates resource loaders.
    /// </summary>
    public interface IResourceLoaderFactory
    {
        IResourceLoader Create();
    }
}
