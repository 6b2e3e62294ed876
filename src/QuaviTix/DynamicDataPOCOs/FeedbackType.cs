namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// What an UnderstandWhatIRead summary or feedback is, as its data gives it by number: none,
    /// text narrated in the student's language, or an exception (a clip of its own, translated).
    /// </summary>
    public enum FeedbackType
    {
        None,
        Text,
        Exception
    }
}
