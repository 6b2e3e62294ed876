namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A PutItTogether dataset: the part of speech it teaches (Type) and the definition shown on
    /// the stone box.
    /// </summary>
    public class PutItTogetherDatasetData
    {
        public int DatasetNumber { get; set; }
        public string Definition { get; set; }
        public string Type { get; set; }
    }
}
