namespace QuaviTix.Effects
{
    /// <summary>
    /// Recolours the parts of the image whose hue lies between LowerLimit and UpperLimit: their
    /// hue is moved by Shift and their saturation and value by the two offsets.
    /// </summary>
    public class ColorReplacementEffect : IEffect
    {
        public float LowerLimit { get; set; }

        public float UpperLimit { get; set; }

        public float Shift { get; set; }

        public float SaturationOffset { get; set; }

        public float ValueOffset { get; set; }
    }
}
