namespace QuaviTix.Effects
{
    /// <summary>
    /// Draws the image with its brightness and contrast shifted; 0 leaves either unchanged.
    /// </summary>
    public class BrightnessContrastEffect : IEffect
    {
        public float Brightness { get; set; }

        public float Contrast { get; set; }
    }
}
