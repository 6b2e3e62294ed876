namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// How long a word stays up, in milliseconds: where it starts, its bounds, and the step taken
    /// after AdjustmentFrequency answers in a row.
    /// </summary>
    public class BouncyBlendsTimeData
    {
        public int Start { get; set; }
        public int Min { get; set; }
        public int Max { get; set; }
        public int Adjustment { get; set; }
        public int AdjustmentFrequency { get; set; }
    }
}
