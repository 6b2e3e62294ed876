namespace QuaviTix.Effects
{
    /// <summary>
    /// Draws the image multiplied by a colour.
    /// </summary>
    public class TintEffect : IEffect
    {
        public Color TintColor { get; set; }
    }
}
