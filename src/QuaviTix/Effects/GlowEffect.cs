namespace QuaviTix.Effects
{
    /// <summary>
    /// Draws a glow of a colour around the image, as a highlight. Unless set, the colour is the
    /// default highlight colour and the amount the shader's own 0.004.
    /// </summary>
    public class GlowEffect : IEffect
    {
        public GlowEffect()
        {
            GlowColor = new Color(128, 255, 255);
            GlowAmount = 0.004f;
        }

        public Color GlowColor { get; set; }

        public float GlowAmount { get; set; }
    }
}
