namespace QuaviTix.Effects
{
    /// <summary>
    /// Draws the image with its hue shifted and its saturation and value scaled. The defaults,
    /// hue shift 0 and factors of 1, leave the image unchanged.
    /// </summary>
    public class HSVEffect : IEffect
    {
        public HSVEffect()
        {
            Saturation = 1.0f;
            Value = 1.0f;
        }

        public float HueShift { get; set; }

        public float Saturation { get; set; }

        public float Value { get; set; }
    }
}
