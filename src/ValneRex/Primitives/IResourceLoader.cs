namespace ValneRex.Primitives
{
    /// <summary>
    /// Loads assets that ship with the program, by path.
    /// </summary>
    public interface IResourceLoader
    {
        ITextAsset LoadTextAsset(string path);

        ITexture2D LoadTexture2D(string texturePath);

        ITexture2D LoadTexture2D(byte[] bytes);

        IMaterial LoadMaterial(string path);

        IFont LoadFont(string fontPath);

        /// <summary>
        /// A new game object copied from the prefab at the path.
        /// </summary>
        GameObjectBase Instantiate(string path);
    }
}
