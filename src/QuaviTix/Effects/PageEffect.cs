namespace QuaviTix.Effects
{
    /// <summary>
    /// Draws the image as a book page.
    /// </summary>
    public class PageEffect : IEffect
    {
    }
}
