namespace QuaviTix.Effects
{
    /// <summary>
    /// Draws the image in shades of gray, as a grayed-out sprite.
    /// </summary>
    public class GrayscaleEffect : IEffect
    {
    }
}
