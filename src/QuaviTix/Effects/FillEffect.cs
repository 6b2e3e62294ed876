namespace QuaviTix.Effects
{
    /// <summary>
    /// Fills the image's shape with one colour.
    /// </summary>
    public class FillEffect : IEffect
    {
        public Color FillColor { get; set; }
    }
}
