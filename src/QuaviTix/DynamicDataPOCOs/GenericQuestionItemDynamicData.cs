namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One item of a generic question: its type (e.g. TargetWord, Stem) and its text.
    /// </summary>
    public class GenericQuestionItemDynamicData
    {
        public QuestionItemType QuestionItemType { get; set; }
        public string Text { get; set; }
    }
}
