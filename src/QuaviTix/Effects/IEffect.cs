namespace QuaviTix.Effects
{
    /// <summary>
    /// A visual effect that an image sprite is drawn with; the image controller picks the shader
    /// and its values from the effect's type and properties.
    /// </summary>
    public interface IEffect
    {
    }
}
