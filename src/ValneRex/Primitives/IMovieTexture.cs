namespace ValneRex.Primitives
{
    /// <summary>
    /// A movie loaded as a texture.
    /// </summary>
    public interface IMovieTexture
    {
    }
}
