namespace QuaviTix.Effects
{
    /// <summary>
    /// Draws the image blurred.
    /// </summary>
    public class BlurEffect : IEffect
    {
        public float BlurAmount { get; set; }
    }
}
