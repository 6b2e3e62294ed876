namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One WordWarehouse word: its number, the word, its definition and two wrong definitions.
    /// </summary>
    public class WordWarehouseQuestionData
    {
        public int WordNumber { get; set; }
        public string TargetText { get; set; }
        public string TargetDefinition { get; set; }
        public string Distractor1Definition { get; set; }
        public string Distractor2Definition { get; set; }
    }
}
